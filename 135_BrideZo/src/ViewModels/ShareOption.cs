namespace BrideZo.ViewModels
{
    /// <summary>
    /// A way to share that SharePage lists: its shown name and the tag its tap is told apart by.
    /// </summary>
    public class ShareOption
    {
        public ShareOption(string name, string linkTag)
        {
            Name = name;
            LinkTag = linkTag;
        }

        public string Name { get; private set; }

        public string LinkTag { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
