namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// One row of a list or combo box: its text, the path of its image with the size to show it
    /// at, and a tool tip or description.
    /// </summary>
    public class ListItem
    {
        public string Text { get; set; }
        public string ImagePath { get; set; }
        public double ImageWidth { get; set; }
        public double ImageHeight { get; set; }
        public string ToolTip { get; set; }
        public string Description { get; set; }

        public ListItem() : this("", "", "")
        {
        }

        public ListItem(string text) : this(text, "", "")
        {
        }

        public ListItem(string text, string imagePath) : this(text, imagePath, "")
        {
        }

        public ListItem(string text, string imagePath, string toolTip) : this(text, imagePath, 16, 16, toolTip)
        {
        }

        public ListItem(string text, string imagePath, double imageWidth, double imageHeight) : this(text, imagePath, imageWidth, imageHeight, "")
        {
        }

        public ListItem(string text, string imagePath, double imageWidth, double imageHeight, string description)
        {
            Text = text;
            ImagePath = imagePath;
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
            ToolTip = description;
            Description = description;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
