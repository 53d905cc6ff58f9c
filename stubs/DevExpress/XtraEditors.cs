// Stand-in for DevExpress XtraEditors (not the vendor's code): hands on to System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum PopupWidthMode { UseEditorWidth }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new FormIconOptions(this);
        }

        public FormIconOptions IconOptions { get; }
    }

    public class FormIconOptions
    {
        private readonly Form _form;

        internal FormIconOptions(Form form)
        {
            _form = form;
        }

        public Icon Icon
        {
            get => _form.Icon;
            set => _form.Icon = value;
        }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) =>
            MessageBox.Show(text, caption, buttons);

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(text, caption, buttons, icon);
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => BackColor = Appearance.EffectiveBackColor;
        }

        public AppearanceObject Appearance { get; }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }

        public void EndInit() { }
    }

    public class DateEdit : DateTimePicker
    {
        public DateEdit()
        {
            Format = DateTimePickerFormat.Short;
        }

        /// <summary>
        /// Nothing reads this object, so settings made on it change nothing here, unlike
        /// DevExpress, where Properties configure the editor.
        /// </summary>
        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();

        // A DateTimePicker always holds a date: null leaves it as it is.
        public object EditValue
        {
            get => Value;
            set
            {
                // Any value that is not a DateTime, null included, is ignored here, unlike
                // DevExpress DateEdit, where null empties the editor.
                if (value is System.DateTime date)
                {
                    Value = date;
                }
            }
        }

        public System.DateTime DateTime
        {
            get => Value;
            set => Value = value;
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; }
    }

    public class LookUpColumnInfo
    {
        /// <summary>
        /// Only the field name, caption and width are kept here. The format, visibility, alignment
        /// and sorting arguments are dropped, unlike DevExpress, which applies them to the lookup
        /// column.
        /// </summary>
        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString,
            bool visible, HorzAlignment alignment, ColumnSortOrder sortOrder, DefaultBoolean allowSort)
        {
            FieldName = fieldName;
            Caption = caption;
            Width = width;
        }

        public string FieldName { get; }

        public string Caption { get; }

        public int Width { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public List<EditorButton> Buttons { get; } = new List<EditorButton>();

        public void BeginInit() { }

        public void EndInit() { }
    }

    // In a PropertyGridControl's DefaultEditors it makes the rows of its type a drop-down list of DataSource's
    // items: the row holds the item's ValueMember, the list shows its DisplayMember.
    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        public bool AutoHeight { get; set; }

        public List<LookUpColumnInfo> Columns { get; } = new List<LookUpColumnInfo>();

        public object DataSource { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }

        public Size PopupFormMinSize { get; set; }

        public int PopupWidth { get; set; }

        public PopupWidthMode PopupWidthMode { get; set; }
    }

    public class RepositoryItemMemoEdit : RepositoryItem
    {
    }

    public class RepositoryItemDateEdit : RepositoryItem
    {
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
    }

    public class RepositoryItemTimeEdit : RepositoryItem
    {
    }
}
