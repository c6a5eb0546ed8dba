/*
 * Holds one menu entry's identifiers, popup flag, link and text as plain get/set properties over
 * private fields, with no validation or behaviour.
 */
using System;

namespace ValsaVex
{
    /// <summary>
    /// [Serializable] lets binary serialization copy the private fields, so renaming them changes
    /// the serialized shape.
    /// </summary>
    [Serializable]
    public class Menu
    {
        private int id;
        private int parentId;
        private bool isPopup;
        private string link;
        private string text;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public bool IsPopup
        {
            get { return isPopup; }
            set { isPopup = value; }
        }

        public string Link
        {
            get { return link; }
            set { link = value; }
        }

        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }
}
