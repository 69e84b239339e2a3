/*
 * Defines message payloads: two empty marker types whose arrival alone is the signal, and
 * CommentArgs, which carries a target view, a mode string, a comment id and a numeric video id for
 * a comment action.
 */
using System;

namespace Valraria.ViewModel
{
    public class CommentsUpdatedArgs
    {
        public CommentsUpdatedArgs() { }
    }

    public class VideoDetailsReady
    {
        public VideoDetailsReady() { }
    }

    public class CommentArgs
    {
        public CommentArgs(InfraStructure.Utilities.ViewHandler.Views view, string mode, int commentId, string videoId)
        {
            this.targetView = view;
            this.Mode = mode;
            this.CommentId = commentId;
            try
            {
                // Video ids arrive as strings, and any parse failure, including null, non-numeric
                // or out-of-range input, is swallowed and gives -1, so "42" yields 42 and "abc"
                // yields -1.
                this.VideoId = Int32.Parse(videoId, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch 
            {
                this.VideoId = -1;
            }
        }

        /// <summary>
        /// Set only by the constructor and exposed read-only through TargetView.
        /// </summary>
        Valraria.InfraStructure.Utilities.ViewHandler.Views targetView;
        public Valraria.InfraStructure.Utilities.ViewHandler.Views TargetView
        {
            get { return this.targetView; }
        }

        public string Mode
        {
            get;
            set;
        }

        public int CommentId
        {
            get;
            set;
        }

        public int VideoId
        {
            get;
            set;
        }

    }
}
