// Stand-in for the vendor's record navigator (DevExpress.XtraEditors navigator types): the grid's
// embedded navigator settings and custom buttons; the stand-in keeps them and shows no navigator bar.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum NavigatorButtonsTextLocation { None, Begin, Center, End }
    public enum NavigatorButtonType { Custom, First, PrevPage, Prev, Next, NextPage, Last, Append, Remove, Edit, EndEdit, CancelEdit }

    public class NavigatorButtonBase
    {
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public int ImageIndex { get; set; } = -1;
        public string Hint { get; set; }
        public object Tag { get; set; }
    }

    public class NavigatorButton : NavigatorButtonBase
    {
        public NavigatorButton(NavigatorButtonType type) { ButtonType = type; }
        public NavigatorButtonType ButtonType { get; }
    }

    public class NavigatorCustomButton : NavigatorButtonBase
    {
        public NavigatorCustomButton() { }
        public NavigatorCustomButton(int index, int imageIndex) { Index = index; ImageIndex = imageIndex; }
        public NavigatorCustomButton(int index, int imageIndex, bool enabled, bool visible, string hint, object tag)
            : this(index, imageIndex) { Enabled = enabled; Visible = visible; Hint = hint; Tag = tag; }
        public int Index { get; set; }
    }

    public class NavigatorCustomButtons : Collection<NavigatorCustomButton>
    {
        public void AddRange(NavigatorCustomButton[] buttons) { foreach (NavigatorCustomButton b in buttons) Add(b); }
    }

    public class NavigatorButtons
    {
        internal NavigatorButtons(NavigatorCustomButtons custom) { CustomButtons = custom; }
        public NavigatorButton First { get; } = new NavigatorButton(NavigatorButtonType.First);
        public NavigatorButton PrevPage { get; } = new NavigatorButton(NavigatorButtonType.PrevPage);
        public NavigatorButton Prev { get; } = new NavigatorButton(NavigatorButtonType.Prev);
        public NavigatorButton Next { get; } = new NavigatorButton(NavigatorButtonType.Next);
        public NavigatorButton NextPage { get; } = new NavigatorButton(NavigatorButtonType.NextPage);
        public NavigatorButton Last { get; } = new NavigatorButton(NavigatorButtonType.Last);
        public NavigatorButton Append { get; } = new NavigatorButton(NavigatorButtonType.Append);
        public NavigatorButton Remove { get; } = new NavigatorButton(NavigatorButtonType.Remove);
        public NavigatorButton Edit { get; } = new NavigatorButton(NavigatorButtonType.Edit);
        public NavigatorButton EndEdit { get; } = new NavigatorButton(NavigatorButtonType.EndEdit);
        public NavigatorButton CancelEdit { get; } = new NavigatorButton(NavigatorButtonType.CancelEdit);
        public NavigatorCustomButtons CustomButtons { get; }
        public object ImageList { get; set; }
    }

    /// <summary>
    /// Here ControlNavigator is a plain class, whereas the library's navigator is a control. It
    /// cannot be placed on a form and draws nothing. ButtonClick fires only when RaiseButtonClick
    /// is called, never from a user's click.
    /// </summary>
    public class ControlNavigator
    {
        public ControlNavigator() { Buttons = new NavigatorButtons(CustomButtons); }
        public NavigatorButtons Buttons { get; }
        public NavigatorCustomButtons CustomButtons { get; } = new NavigatorCustomButtons();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public NavigatorButtonsTextLocation TextLocation { get; set; }
        public event NavigatorButtonClickEventHandler ButtonClick;
        internal void RaiseButtonClick(NavigatorButtonBase button) => ButtonClick?.Invoke(this, new NavigatorButtonClickEventArgs(button));
    }

    public class NavigatorButtonClickEventArgs : EventArgs
    {
        public NavigatorButtonClickEventArgs(NavigatorButtonBase button) { Button = button; }
        public NavigatorButtonBase Button { get; }
        public bool Handled { get; set; }
    }
    public delegate void NavigatorButtonClickEventHandler(object sender, NavigatorButtonClickEventArgs e);
}
