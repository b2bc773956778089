/*
 * Builds a Xamarin.Forms page entirely in code: a scrolling grid with a connection view, a banner
 * carousel sized per device, and seven horizontally scrolling book sections. Each section binds
 * its items to its own view-model property and its selection to one shared "SelectedItem"
 * property, with the view model attached through Prism's ViewModelLocator autowiring. Static
 * helpers build the section grids, book lists, empty-state loading views and item templates that
 * InitializeComponent assembles.
 */
using FFImageLoading.Forms;
using Lottie.Forms;
using PanCardView;
using PanCardView.Controls;
using PanCardView.Processors;
using Prism.Mvvm;
using RalroLin.Cells;
using RalroLin.Controls;
using RalroLin.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RalroLin.Views
{
    public partial class PDFLibraryPage : ContentPage
    {
        /// <summary>
        /// The layout is built in code here, before any of its elements is used.
        /// </summary>
        public PDFLibraryPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All binding paths here resolve against the BindingContext supplied by autowiring;
        /// sections appear on screen in the order they are added to sectionsStack.
        /// </summary>
        private void InitializeComponent()
        {
            var titleColor = Color.FromRgb(93, 101, 118);

            var titleStyle = new Style(typeof(Label));
            titleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = titleColor });
            titleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            titleStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });

            Resources = new ResourceDictionary
            {
                { "NegateBooleanConverter", new NegateBooleanConverter() },
                { "TitleColor", titleColor },
                { "TitleStyle", titleStyle }
            };

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);

            var backgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
            BackgroundColor = backgroundColor;
            Title = "Featured Books";

            var searchItem = new ToolbarItem
            {
                AutomationId = "Search",
                Text = "PDF Search",
                IconImageSource = "ic_search_white.png"
            };
            searchItem.SetBinding(MenuItem.CommandProperty, "ShowPdfSearchCommand");
            ToolbarItems.Add(searchItem);

            double bannerHeight = GetBannerHeight();

            var scrollView = new ScrollView { BackgroundColor = backgroundColor };

            var mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = bannerHeight });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            mainGrid.Children.Add(new ConnectionView());

            var bannerCarousel = new PanCardView.CarouselView(new CarouselProcessor
            {
                ScaleFactor = 0.5,
                OpacityFactor = 0,
                RotationFactor = 0.1
            })
            {
                SlideShowDuration = 8000,
                HeightRequest = bannerHeight
            };
            Grid.SetRow(bannerCarousel, 1);
            bannerCarousel.SetBinding(CardsView.ItemsSourceProperty, "Banners", BindingMode.OneWay);
            bannerCarousel.ItemTemplate = CreateLoadingAnimationTemplate();
            bannerCarousel.Children.Add(new IndicatorsControl());
            mainGrid.Children.Add(bannerCarousel);

            var sectionsStack = new StackLayout { Padding = new Thickness(0, 20, 0, 0) };
            Grid.SetRow(sectionsStack, 2);

            // New releases
            var newReleasesHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 1,
                Padding = new Thickness(4)
            };
            newReleasesHeader.Children.Add(new Label
            {
                Text = "NEW RELEASES",
                Style = titleStyle,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });
            newReleasesHeader.Children.Add(new AnimationView
            {
                Animation = "green-new.json",
                RepeatMode = RepeatMode.Reverse,
                Speed = 0.75f,
                Scale = 1.5,
                HeightRequest = 200,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            });
            var newReleasesBooks = CreateBookCollection("NewReleases", ScrollBarVisibility.Default, backgroundColor);
            var newReleasesGrid = CreateSectionGrid(newReleasesHeader, newReleasesBooks);
            newReleasesBooks.ItemTemplate = CreatePdfItemTemplate();
            sectionsStack.Children.Add(newReleasesGrid);

            // Pre school
            var preSchoolBooks = CreateBookCollection("PreSchoolReaders", ScrollBarVisibility.Always, backgroundColor);
            var preSchoolGrid = CreateSectionGrid(CreateTitleLabel("PRE SCHOOL", titleStyle), preSchoolBooks);
            preSchoolBooks.ItemTemplate = CreatePdfItemTemplate();
            sectionsStack.Children.Add(preSchoolGrid);

            // Primary
            var primaryBooks = CreateBookCollection("PrimaryReaders", ScrollBarVisibility.Always, backgroundColor);
            var primaryGrid = CreateSectionGrid(CreateTitleLabel("PRIMARY", titleStyle), primaryBooks);
            primaryBooks.ItemTemplate = CreatePdfItemTemplate();
            sectionsStack.Children.Add(primaryGrid);

            // Lower teen readers
            var lowerTeenBooks = CreateBookCollection("LowerTeenReaders", ScrollBarVisibility.Always, backgroundColor);
            var lowerTeenGrid = CreateSectionGrid(CreateTitleLabel("LOWER TEEN READERS", titleStyle), lowerTeenBooks);
            lowerTeenBooks.ItemTemplate = CreatePdfItemTemplate();
            sectionsStack.Children.Add(lowerTeenGrid);

            // Upper teen readers
            var upperTeenBooks = CreateBookCollection("UpperTeenReaders", ScrollBarVisibility.Always, backgroundColor);
            var upperTeenGrid = CreateSectionGrid(CreateTitleLabel("UPPER TEEN READERS", titleStyle), upperTeenBooks);
            upperTeenBooks.ItemTemplate = CreatePdfItemTemplate();
            sectionsStack.Children.Add(upperTeenGrid);

            // Junior high
            var juniorHighBooks = CreateBookCollection("JHSReaders", ScrollBarVisibility.Always, backgroundColor);
            var juniorHighGrid = CreateSectionGrid(CreateTitleLabel("JUNIOR HIGH", titleStyle), juniorHighBooks);
            juniorHighBooks.ItemTemplate = CreatePdfItemTemplate();
            sectionsStack.Children.Add(juniorHighGrid);

            // Senior high
            var seniorHighBooks = CreateBookCollection("SHSReaders", ScrollBarVisibility.Always, backgroundColor);
            var seniorHighGrid = CreateSectionGrid(CreateTitleLabel("SENIOR HIGH", titleStyle), seniorHighBooks);
            seniorHighBooks.ItemTemplate = CreatePdfItemTemplate();
            sectionsStack.Children.Add(seniorHighGrid);

            mainGrid.Children.Add(sectionsStack);

            scrollView.Content = mainGrid;
            Content = scrollView;
        }

        private static double GetBannerHeight()
        {
            // Tablet on iOS gives 600, tablet on any other platform gives 450, and every other
            // idiom gives 230.
            if (Device.Idiom == TargetIdiom.Tablet)
                return Device.RuntimePlatform == Device.iOS ? 600 : 450;
            return 230;
        }

        private static Label CreateTitleLabel(string text, Style titleStyle)
        {
            return new Label { Text = text, Style = titleStyle };
        }

        /// <summary>
        /// The header stays in row 0 by default, while the list lands in row 1 only because
        /// CreateBookCollection already called Grid.SetRow; a list built another way would overlap
        /// the header.
        /// </summary>
        private static Grid CreateSectionGrid(View header, CollectionView books)
        {
            var grid = new Grid { Margin = new Thickness(12) };
            grid.RowDefinitions.Add(new RowDefinition { Height = 36 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 300 });
            grid.Children.Add(header);
            grid.Children.Add(books);
            return grid;
        }

        private static CollectionView CreateBookCollection(string itemsPath, ScrollBarVisibility scrollBarVisibility, Color backgroundColor)
        {
            // Span 1 with horizontal orientation gives a single scrolling row of books.
            var books = new CollectionView
            {
                BackgroundColor = backgroundColor,
                SelectionMode = SelectionMode.Single,
                HorizontalScrollBarVisibility = scrollBarVisibility,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    Span = 1,
                    HorizontalItemSpacing = 10
                },
                EmptyView = CreateLoadingView()
            };
            Grid.SetRow(books, 1);
            books.SetBinding(ItemsView.ItemsSourceProperty, itemsPath);
            // Every section binds to the same SelectedItem path, so a selection in one list writes
            // the same view-model property as the others.
            books.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedItem");
            return books;
        }

        /// <summary>
        /// A new view is built per call because one view can have only one parent; it is shown
        /// while a list's bound items are empty or null.
        /// </summary>
        private static FlexLayout CreateLoadingView()
        {
            var loadingView = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceEvenly,
                Direction = FlexDirection.Column,
                AlignItems = FlexAlignItems.Center,
                Margin = new Thickness(30, 20)
            };

            var animation = new AnimationView
            {
                Animation = "loading-book.json",
                RepeatMode = RepeatMode.Reverse,
                Speed = 0.75f,
                Scale = 1,
                HeightRequest = 200,
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(12)
            };
            FlexLayout.SetAlignSelf(animation, FlexAlignSelf.Center);
            loadingView.Children.Add(animation);

            loadingView.Children.Add(new Label
            {
                Text = "Fetching your content.",
                FontAttributes = FontAttributes.Italic,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.FromRgb(173, 174, 178),
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center
            });

            return loadingView;
        }
    

        private static DataTemplate CreateLoadingAnimationTemplate()
        {
            return new DataTemplate(() =>
            {
                var animation = new AnimationView
                {
                    HeightRequest = GetAnimationHeight(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                NameScope.SetNameScope(animation, new NameScope());
                // The binding path "." passes each banner item itself as the animation source.
                animation.SetBinding(AnimationView.AnimationProperty, ".");
                animation.SetValue(AnimationView.RepeatModeProperty, RepeatMode.Infinite);
                animation.SetValue(AnimationView.RepeatCountProperty, 1);
                return animation;
            });
        }

        /// <summary>
        /// Unlike GetBannerHeight, idioms other than phone or tablet, and tablets on other
        /// platforms, get -1, the Xamarin.Forms value for no height request.
        /// </summary>
        private static double GetAnimationHeight()
        {
            if (Device.Idiom == TargetIdiom.Phone)
                return 230;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == Device.Android)
                    return 450;
                if (Device.RuntimePlatform == Device.iOS)
                    return 600;
            }

            return -1;
        }

        private static DataTemplate CreatePdfItemTemplate()
        {
            // Each item gets a fresh PdfTemplate with its own name scope, so names inside one cell
            // don't clash with another.
            return new DataTemplate(() =>
            {
                var cell = new PdfTemplate();
                NameScope.SetNameScope(cell, new NameScope());
                return cell;
            });
        }
    }
}
