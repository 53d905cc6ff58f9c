// Stand-in for DevExpress XtraVerticalGrid (not the vendor's code): hands on to System.Windows.Forms.PropertyGrid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
    /// <summary>
    /// Only NoSort exists in this stub, while DevExpress also defines Alphabetical and Categorized.
    /// </summary>
    public enum PropertySort { NoSort }

    public class PGridOptionsBehavior
    {
        /// <summary>
        /// This stub stores the value but never reads it, so the inner PropertyGrid always stays
        /// Categorized; DevExpress orders the rows by this setting.
        /// </summary>
        public PropertySort PropertySort { get; set; }
    }

    /// <summary>
    /// Both options are only stored in this stub and nothing reads them, while DevExpress uses them
    /// for the look of read-only rows and for automatic row height.
    /// </summary>
    public class PGridOptionsView
    {
        public DefaultBoolean AllowReadOnlyRowAppearance { get; set; }

        public int MinRowAutoHeight { get; set; }
    }

    // A PropertyGrid over SelectedObject that leaves out hidden rows (and the rows of hidden categories)
    // and gives the rows of a type in DefaultEditors that editor's drop-down list.
    public class PropertyGridControl : Control, ISupportInitialize
    {
        private readonly PropertyGrid _grid;
        private object _selectedObject;

        public PropertyGridControl()
        {
            _grid = new PropertyGrid
            {
                Dock = DockStyle.Fill,
                ToolbarVisible = false,
                HelpVisible = false,
                PropertySort = System.Windows.Forms.PropertySort.Categorized
            };
            _grid.PropertyValueChanged += OnPropertyValueChanged;
            _grid.SelectedGridItemChanged += (s, e) => FocusedRowChanged?.Invoke(this, EventArgs.Empty);
            Controls.Add(_grid);
        }

        public event CellValueChangedEventHandler CellValueChanged;

        // The docked PropertyGrid follows this control's size; scaling its parts too (form auto-scaling) leaves
        // Mono's PropertyGrid wider inside than it is shown.
        protected override bool ScaleChildren => false;

        internal event EventHandler FocusedRowChanged;

        public PGridOptionsBehavior OptionsBehavior { get; } = new PGridOptionsBehavior();

        public PGridOptionsView OptionsView { get; } = new PGridOptionsView();

        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

        /// <summary>
        /// In this stub only a RepositoryItemLookUpEdit changes how a row is shown, and any other
        /// editor added here has no effect, whereas DevExpress uses the editor for every row of
        /// that property type.
        /// </summary>
        public PGridDefaultEditors DefaultEditors { get; } = new PGridDefaultEditors();

        /// <summary>
        /// This stub keeps category rows and property rows together in one flat list, unlike
        /// DevExpress, where this collection holds the top-level rows and each category keeps its
        /// own rows in ChildRows.
        /// </summary>
        public VGridRows Rows { get; } = new VGridRows();

        internal GridItem FocusedItem => _grid.SelectedGridItem;

        public object SelectedObject
        {
            get => _selectedObject;
            set
            {
                _selectedObject = value;
                RetrieveFields();
            }
        }

        // One category row per category ("category" + its letters and digits), holding one row per browsable property.
        public void RetrieveFields()
        {
            Rows.Clear();
            if (_selectedObject != null)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(_selectedObject, new Attribute[] { BrowsableAttribute.Yes }))
                {
                    var categoryName = "category" + new string((property.Category ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
                    var category = Rows[categoryName];
                    if (category == null)
                    {
                        category = new BaseRow(this, categoryName, null, null);
                        Rows.Add(category);
                    }
                    Rows.Add(new BaseRow(this, "row" + property.Name, property.Name, category));
                }
            }
            ShowRows();
        }

        public BaseRow GetRowByFieldName(string fieldName)
        {
            return Rows.FirstOrDefault(r => r.Properties.FieldName != null && r.Properties.FieldName == fieldName);
        }

        internal void ShowRows()
        {
            _grid.SelectedObject = _selectedObject == null ? null : new ShownObject(this, _selectedObject);
            FocusedRowChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            var fieldName = e.ChangedItem?.PropertyDescriptor?.Name;
            var row = GetRowByFieldName(fieldName);
            if (row != null)
            {
                var value = TypeDescriptor.GetProperties(_selectedObject).Find(fieldName, false)?.GetValue(_selectedObject);
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(row, value));
            }
            // the handler may have changed other properties
            ShowRows();
        }

        /// <summary>
        /// BeginInit and EndInit are empty in this stub, so nothing is held back between the two
        /// calls, while in DevExpress EndInit ends a batch of initialization that BeginInit starts.
        /// </summary>
        public void BeginInit() { }

        public void EndInit() { }

        // What the PropertyGrid is given: the selected object's properties of the shown rows.
        private sealed class ShownObject : ICustomTypeDescriptor
        {
            private readonly PropertyGridControl _owner;

            public ShownObject(PropertyGridControl owner, object target)
            {
                _owner = owner;
                Target = target;
            }

            public object Target { get; }

            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                var shown = new List<PropertyDescriptor>();
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(Target, attributes))
                {
                    var row = _owner.GetRowByFieldName(property.Name);
                    if (row != null && row.IsShown)
                    {
                        shown.Add(new ShownProperty(property, _owner.DefaultEditors.Find(property.PropertyType)));
                    }
                }
                return new PropertyDescriptorCollection(shown.ToArray());
            }

            public PropertyDescriptorCollection GetProperties() => GetProperties(null);

            public object GetPropertyOwner(PropertyDescriptor pd) => Target;

            public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(Target);

            public string GetClassName() => TypeDescriptor.GetClassName(Target);

            public string GetComponentName() => TypeDescriptor.GetComponentName(Target);

            public TypeConverter GetConverter() => TypeDescriptor.GetConverter(Target);

            public EventDescriptor GetDefaultEvent() => null;

            public PropertyDescriptor GetDefaultProperty() => null;

            public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(Target, editorBaseType);

            public EventDescriptorCollection GetEvents() => EventDescriptorCollection.Empty;

            public EventDescriptorCollection GetEvents(Attribute[] attributes) => EventDescriptorCollection.Empty;
        }

        // A property of the selected object. With a lookup editor the grid is shown a LookUpChoice (the value
        // and its display text) instead of the bare value, as Mono's PropertyGrid shows any string value as it is.
        private sealed class ShownProperty : PropertyDescriptor
        {
            private readonly PropertyDescriptor _inner;
            private readonly LookUpConverter _lookUp;

            public ShownProperty(PropertyDescriptor inner, RepositoryItem editor) : base(inner)
            {
                _inner = inner;
                _lookUp = editor is RepositoryItemLookUpEdit lookUp ? new LookUpConverter(lookUp) : null;
            }

            private static object Unwrap(object component) => component is ShownObject shown ? shown.Target : component;

            public override Type ComponentType => _inner.ComponentType;

            public override bool IsReadOnly => _inner.IsReadOnly;

            public override Type PropertyType => _lookUp == null ? _inner.PropertyType : typeof(LookUpChoice);

            public override TypeConverter Converter => _lookUp ?? _inner.Converter;

            public override object GetEditor(Type editorBaseType) => _inner.GetEditor(editorBaseType);

            public override bool CanResetValue(object component) => _inner.CanResetValue(Unwrap(component));

            public override object GetValue(object component)
            {
                var value = _inner.GetValue(Unwrap(component));
                return _lookUp == null ? value : _lookUp.Choice(value);
            }

            public override void ResetValue(object component) => _inner.ResetValue(Unwrap(component));

            public override void SetValue(object component, object value) =>
                _inner.SetValue(Unwrap(component), value is LookUpChoice choice ? choice.Value : value);

            public override bool ShouldSerializeValue(object component) => _inner.ShouldSerializeValue(Unwrap(component));
        }

        private sealed class LookUpChoice
        {
            public LookUpChoice(object value, string text)
            {
                Value = value;
                Text = text;
            }

            public object Value { get; }

            public string Text { get; }

            public override string ToString() => Text;

            public override bool Equals(object obj) => obj is LookUpChoice other && Equals(other.Value, Value);

            public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        }

        // The lookup's items as an exclusive list: each item's ValueMember, shown by its DisplayMember.
        private sealed class LookUpConverter : TypeConverter
        {
            private readonly RepositoryItemLookUpEdit _lookUp;

            public LookUpConverter(RepositoryItemLookUpEdit lookUp)
            {
                _lookUp = lookUp;
            }

            private IEnumerable<LookUpChoice> Choices =>
                ((ListBindingHelper.GetList(_lookUp.DataSource) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                .Select(i => new LookUpChoice(Member(i, _lookUp.ValueMember), Convert.ToString(Member(i, _lookUp.DisplayMember), CultureInfo.CurrentCulture)));

            private static object Member(object item, string member) =>
                TypeDescriptor.GetProperties(item).Find(member, false)?.GetValue(item);

            public LookUpChoice Choice(object value) =>
                Choices.FirstOrDefault(c => Equals(c.Value, value)) ?? new LookUpChoice(value, Convert.ToString(value, CultureInfo.CurrentCulture));

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
                new StandardValuesCollection(Choices.ToArray());

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
                sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string text)
                {
                    return Choices.FirstOrDefault(c => c.Text == text) ?? new LookUpChoice(text, text);
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return value is LookUpChoice choice ? choice.Text : Convert.ToString(value, culture);
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }

    // Shows the name and description of the PropertyGrid's focused row.
    public class PropertyDescriptionControl : Control
    {
        private readonly Label _title;
        private readonly Label _description;
        private PropertyGridControl _propertyGrid;

        public PropertyDescriptionControl()
        {
            _title = new Label { Dock = DockStyle.Top, Height = 22, Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold) };
            _description = new Label { Dock = DockStyle.Fill };
            Controls.Add(_description);
            Controls.Add(_title);
        }

        public PropertyGridControl PropertyGrid
        {
            get => _propertyGrid;
            set
            {
                if (_propertyGrid != null)
                {
                    _propertyGrid.FocusedRowChanged -= ShowFocusedRow;
                }
                _propertyGrid = value;
                if (_propertyGrid != null)
                {
                    _propertyGrid.FocusedRowChanged += ShowFocusedRow;
                }
                ShowFocusedRow(this, EventArgs.Empty);
            }
        }

        private void ShowFocusedRow(object sender, EventArgs e)
        {
            var item = _propertyGrid?.FocusedItem;
            _title.Text = item?.Label ?? string.Empty;
            _description.Text = item?.PropertyDescriptor?.Description ?? string.Empty;
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class RowProperties
    {
        internal RowProperties(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }
    }

    // A category row (no field name) or a property row under its category row.
    public class BaseRow
    {
        private readonly PropertyGridControl _grid;
        private readonly BaseRow _category;
        private bool _visible = true;

        internal BaseRow(PropertyGridControl grid, string name, string fieldName, BaseRow category)
        {
            _grid = grid;
            Name = name;
            Properties = new RowProperties(fieldName);
            _category = category;
        }

        public string Name { get; }

        public RowProperties Properties { get; }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    _grid.ShowRows();
                }
            }
        }

        internal bool IsShown => _visible && (_category?.IsShown ?? true);
    }

    public class VGridRows : Collection<BaseRow>
    {
        public BaseRow this[string name] => this.FirstOrDefault(r => r.Name == name);
    }

    public class PGridDefaultEditors
    {
        private readonly Dictionary<Type, RepositoryItem> _editors = new Dictionary<Type, RepositoryItem>();

        public void Add(Type type, RepositoryItem editor)
        {
            _editors[type] = editor;
        }

        internal RepositoryItem Find(Type type) => _editors.TryGetValue(type, out var editor) ? editor : null;
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(BaseRow row, object value)
        {
            Row = row;
            Value = value;
        }

        public BaseRow Row { get; }

        public object Value { get; }
    }
}
