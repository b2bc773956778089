/*
 * Drives an eight-slide campaign carousel, each slide pairing an animation file with a caption.
 * The view binds SelectedIndex to the current slide. Reaching index 7 runs InstructionCommand
 * automatically, while index 6 waits for the command to be invoked. The command opens the login
 * page by an absolute route, and on any other index it does nothing.
 */
using RalroLin.Helpers;
using RalroLin.Infrastructure;
using RalroLin.Models;
using Prism.Services;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using System.Threading.Tasks;

namespace RalroLin.ViewModels
{
    public class CoronaCampaignPageViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Backing field for SelectedIndex; its setter does not raise change notification itself.
        /// </summary>
        int _selectedIndex;
        /// <summary>
        /// ReactiveUI.Fody weaves property-changed notification into [Reactive] auto-properties.
        /// </summary>
        [Reactive]
        public bool ButtonVisible { get; set; }
        public ObservableRangeCollection<CoronaCampaign> CoronaCampaignCollection { get; set; }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                // The getter returns the field just assigned, so this fires whenever the new index
                // is 7, for example on a swipe from 6 to 7.
                if (_selectedIndex != 6 && SelectedIndex == 7)
                {
                    InstructionCommand.Execute(null);
                }
            }
        }
        [Reactive]
        public string InstructionText { get; set; }
        public ICommand InstructionCommand { get; set; }
        public CoronaCampaignPageViewModel(IDeviceService deviceService, INavigationService navigationService, IPageDialogService pageDialogService) : base(deviceService, navigationService, pageDialogService)
        {
            // Order matters: index 6 is the free-pass slide and index 7 the "Please wait" slide,
            // the only two indices the command acts on.
            CoronaCampaignCollection = new ObservableRangeCollection<CoronaCampaign>()
            {
                new CoronaCampaign(){ AnimationName = "virus-cell.json", AnimationText = "The corona virus pandemic poses a great threat to the world."},

                new CoronaCampaign(){ AnimationName = "wuhan-corona-spreading-out.json", AnimationText = "According to the United Nations, school closures in 13 countries to contain the spread of Covid-19 are disrupting the education of 290 million students globally, “a figure without precedent.”"},

                new CoronaCampaign(){ AnimationName = "corona-virus-sick.json", AnimationText = "From the rising cases and panic to parents' concerns, it doesn't have to affect you or your future."},

                new CoronaCampaign(){ AnimationName = "hygiene.json", AnimationText ="Together, we can fight and overcome the corona virus."},

                new CoronaCampaign(){ AnimationName = "books-stack.json", AnimationText ="Education is not a place that we go to. It is the place of enlightenment, a place that we come to and it doesn't have to go away."},

                new CoronaCampaign(){ AnimationName = "sentado.json", AnimationText ="You don't have to become disadvantaged. You can still enjoy education in the comfort of your homes and in the palm of your hands."},

                new CoronaCampaign(){ AnimationName = "green-success.json", AnimationText ="So brave one, let's begin the never ending journey to self education. Here's your free pass to use this app."},

                new CoronaCampaign(){ AnimationName = "green-success.json", AnimationText ="Please wait"}
            };

            InstructionText = "Swipe To Join The Fight Against Corona";
            InstructionCommand = new Command(async () =>
            {
                if (SelectedIndex == 6 || SelectedIndex == 7)
                {

                    // Only the automatic path at index 7 waits 100 ms before navigating.
                    if(SelectedIndex == 7)
                        await Task.Delay(100);

                    // The leading slash replaces the navigation stack, so going back cannot return
                    // to the carousel.
                    await NavigationService.NavigateAsync("/LoginPage");
                }
            });
        }
    }
}
