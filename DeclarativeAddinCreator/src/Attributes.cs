using System;

namespace DeclarativeAddinCreator
{
    /// <summary>
    /// Marks the button with a caption text and description, each can be null
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AddinButtonCaptionAttribute : Attribute
    {
        /// <summary>
        /// Stays null when the one-argument constructor is used, so readers must accept a null
        /// description.
        /// </summary>
        private string desc;
        private string caption;

        public string Caption
        {
            get { return caption; }
        }
        
        public string Desc
        {
            get { return desc; }
        }

        public AddinButtonCaptionAttribute(string caption, string desc)
        {
            this.desc = desc;
            this.caption = caption;
        }

        /// <summary>
        /// Leaves the description null; pass it through the two-argument constructor if a tooltip
        /// is wanted.
        /// </summary>
        public AddinButtonCaptionAttribute(string caption)
        {
            this.caption = caption;
        }
    }

    /// <summary>
    /// Mark a class that extends AddinActionBase with an iconName attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AddinButtonIconNameAttribute : Attribute
    {
        private string iconName;
      
        /// <summary>
        /// Name of the icon file inside the add-in subdirectory \icons , without path. 
        /// supported formats are ico exe gif and others natively supported by .NET
        /// Can be null or empty string if you want a no-icon button.
        /// </summary>
        public string IconName
        {
            get { return iconName; }            
        }

        /// <summary>
        /// Stored as given, so null and empty both reach the path building code unchanged.
        /// </summary>
        public AddinButtonIconNameAttribute(string iconName)
        {
            this.iconName = iconName;
        }

    }
}
