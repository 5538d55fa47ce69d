/*
 * Bindable pair of a category name and its ignored flag. SetProperty raises a change notification
 * only when the new value differs.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MessageCenterUI.Models
{
    public class ObservableIgnoredCategory: ObservableObject
    {
        public string Category 
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        public bool Ignored
        {
            get => _ignored;
            set => SetProperty(ref _ignored, value);
        }

        private string _category = string.Empty;
        private bool _ignored;
    }
}
