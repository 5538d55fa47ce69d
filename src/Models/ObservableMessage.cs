using System;
using System.Web;
using CommunityToolkit.Mvvm.ComponentModel;
using MessageCenterUI.Services;

namespace MessageCenterUI.Models
{
    public class ObservableMessage : ObservableObject
    {
        public ObservableMessage(StoredMessage message)
        {
            ID = message.Id;
            Subject = HttpUtility.HtmlDecode(message.Title);
            Content = message.Content;
            URL = message.Guid;
            Category = message.Category;
            LocalizedCategory = CategoryHelper.GetLocalizedCategory(message.Category);
            Time = message.Date ?? DateTimeOffset.Now;
            Read = message.Read;
        }
        /// <summary>
        /// Wraps MessageObject ID.
        /// </summary>
        public int ID 
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// Subject of the message.
        /// </summary>
        public string Subject
        {
            get => _subject;
            set => SetProperty(ref _subject, value);
        }

        /// <summary>
        /// Content of the message.
        /// </summary>
        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        /// <summary>
        /// URL on the message.
        /// </summary>
        public string URL
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        /// <summary>
        /// Category of the message.
        /// </summary>
        public string Category
        {
            get => _category;
            set => SetProperty(ref _category, value);
        }

        /// <summary>
        /// Localized category of the message.
        /// </summary>
        public string LocalizedCategory
        {
            get => _localizedCategory;
            set => SetProperty(ref _localizedCategory, value);
        }

        /// <summary>
        /// Date and time of message received.
        /// </summary>
        public DateTimeOffset Time
        {
            get => _time;
            set => SetProperty(ref _time, value);
        }

        /// <summary>
        /// Whether message was read by user..
        /// </summary>
        public bool Read
        {
            get => _read;
            set => SetProperty(ref _read, value);
        }

        /// <summary>
        /// Whether message is selected in UI.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        
        /// <summary>
        /// ToString() override to be used by NVDA to announce selected items.
        /// </summary>
        /// <returns>String to be announced.</returns>
        public override string ToString()
        {
            var unread = _read ? "" : Localization.LocalizedStrings.UnreadMessage + ",";
            var date = $"{Time:M} {Time.Year}";

            return $"{unread} {Subject}, {LocalizedCategory}, {date}";
        }

        private int _id = 0;
        private string _subject = string.Empty;
        private string _content = string.Empty;
        private string _url = string.Empty;
        private string _category = string.Empty;
        private string _localizedCategory = string.Empty;
        private DateTimeOffset _time = DateTimeOffset.MinValue;
        private bool _read = false;
        private bool _isSelected = false;
    }
}
