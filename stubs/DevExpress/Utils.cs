// Stand-in for DevExpress Utils, LookAndFeel and Data (not the vendor's code): hands on to System.Windows.Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True }

    public enum FormatType { None }

    public enum HorzAlignment { Near }

    public enum WordWrap { NoWrap }

    public class AppearanceObject
    {
        private Color _backColor;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
        }

        internal event EventHandler Changed;

        public Color BackColor
        {
            get => _backColor;
            // Setting BackColor here leaves Options.UseBackColor unchanged, unlike DevExpress,
            // where assigning an appearance colour turns the matching Use option on.
            set
            {
                _backColor = value;
                OnChanged();
            }
        }

        public AppearanceOptions Options { get; }

        public TextOptions TextOptions { get; } = new TextOptions();

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        // The colour a control should show: its own when UseBackColor is on, else the default (Color.Empty).
        internal Color EffectiveBackColor => Options.UseBackColor ? _backColor : Color.Empty;
    }

    public class AppearanceOptions
    {
        private readonly AppearanceObject _owner;
        private bool _useBackColor;

        internal AppearanceOptions(AppearanceObject owner)
        {
            _owner = owner;
        }

        public bool UseBackColor
        {
            get => _useBackColor;
            set
            {
                _useBackColor = value;
                _owner.OnChanged();
            }
        }

        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public WordWrap WordWrap { get; set; }
    }
}

namespace DevExpress.Utils.Layout
{
    public enum StackPanelLayoutDirection { LeftToRight, TopDown }

    public class StackPanel : FlowLayoutPanel, ISupportInitialize
    {
        private StackPanelLayoutDirection _layoutDirection;

        public StackPanel()
        {
            WrapContents = false;
        }

        public StackPanelLayoutDirection LayoutDirection
        {
            get => _layoutDirection;
            set
            {
                _layoutDirection = value;
                FlowDirection = value == StackPanelLayoutDirection.TopDown ? FlowDirection.TopDown : FlowDirection.LeftToRight;
            }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}

namespace DevExpress.LookAndFeel
{
    public static class DXSkinColors
    {
        public static class FillColors
        {
            /// <summary>
            /// These colours are fixed here, unlike DevExpress, where FillColors follow the active
            /// skin.
            /// </summary>
            public static Color Primary => Color.FromArgb(0, 114, 198);
            public static Color Success => Color.FromArgb(40, 160, 70);
            public static Color Danger => Color.FromArgb(210, 50, 60);
        }
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending }
}
