/*
 * Holds a menu entry's icon, image, target type and title, and notifies bound views when Count or
 * IsVisible changes.
 */
using FFImageLoading.Work;
using Prism.Mvvm;
using System;

namespace RalroLin.Models
{
    public class MenuItem : BindableBase
    {
        private int count;
        private bool isVisible;

        /// <summary>
        /// These auto-properties raise no change events, so later edits to them won't reach bound
        /// views.
        /// </summary>
        public string IconSource { get; set; }

        public ImageSource ImageSource { get; set; }

        public Type TargetType { get; set; }

        public string Title { get; set; }

        public int Count
        {
            get => count;

            set
            {
                count = value;
                // Raises even when the value is unchanged, unlike SetProperty, so bindings refresh
                // on every assignment.
                RaisePropertyChanged(nameof(Count));
            }
        }

        public bool IsVisible
        {
            get => isVisible;

            set
            {
                isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }
    }
}
