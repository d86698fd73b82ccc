// Stand-in for the DevExpress WinForms suite (not the maker's code): DevExpress.XtraEditors.Repository
// types (the editor settings objects, "repository items") written from the calls in this program.
// Editors and bar edit items keep their settings here; EditValueChanging is raised by the editor
// that uses the item, before its value changes.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItem : Component, ISupportInitialize
    {
        bool m_ReadOnly;

        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; OnPropertiesChanged(); } }

        public event ChangingEventHandler EditValueChanging;

        // The editor that owns this item listens here to apply settings changed in code.
        internal event EventHandler PropertiesChanged;
        /// <summary>
        /// In this stub only ReadOnly, Caption, Minimum and Maximum call this, so other settings
        /// never reach the editor that uses the item; in DevExpress, changing any setting updates
        /// those editors.
        /// </summary>
        protected void OnPropertiesChanged() { PropertiesChanged?.Invoke(this, EventArgs.Empty); }

        // Asks the EditValueChanging listeners; false when one of them cancels the change.
        internal bool RaiseEditValueChanging(object sender, object oldValue, object newValue)
        {
            if (EditValueChanging == null) return true;
            ChangingEventArgs e = new ChangingEventArgs(oldValue, newValue);
            EditValueChanging(sender, e);
            return !e.Cancel;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public partial class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (RepositoryItem i in items) Add(i); }
    }

    public partial class RepositoryItemTextEdit : RepositoryItem
    {
    }

    public partial class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
    }

    public partial class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
    }

    public partial class RepositoryItemCheckEdit : RepositoryItem
    {
        string m_Caption = "";

        public string Caption { get { return m_Caption; } set { m_Caption = value; OnPropertiesChanged(); } }
        public object DisplayValueChecked { get; set; }
        public object DisplayValueGrayed { get; set; }
        public object DisplayValueUnchecked { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
    }

    public partial class RepositoryItemColorEdit : RepositoryItemButtonEdit
    {
        public HorzAlignment ColorAlignment { get; set; }
        public ShowDropDown ShowDropDown { get; set; }
    }

    public partial class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public partial class RepositoryItemImageComboBox : RepositoryItemButtonEdit
    {
        public ImageComboBoxItemCollection Items { get; } = new ImageComboBoxItemCollection();
    }

    public partial class RepositoryItemProgressBar : RepositoryItem
    {
        public ProgressViewStyle ProgressViewStyle { get; set; }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
    }

    public partial class TrackBarLabel
    {
        public string Label { get; set; }
        public int Value { get; set; }
    }

    public partial class TrackBarLabelCollection : Collection<TrackBarLabel>
    {
        public void AddRange(TrackBarLabel[] labels) { foreach (TrackBarLabel l in labels) Add(l); }
    }

    public partial class RepositoryItemTrackBar : RepositoryItem
    {
        int m_Minimum = 0, m_Maximum = 10;

        public int Minimum { get { return m_Minimum; } set { m_Minimum = value; OnPropertiesChanged(); } }
        public int Maximum { get { return m_Maximum; } set { m_Maximum = value; OnPropertiesChanged(); } }
        public TrackBarLabelCollection Labels { get; } = new TrackBarLabelCollection();
        public bool ShowLabels { get; set; }
        public bool ShowValueToolTip { get; set; }
        public AppearanceObject LabelAppearance { get; } = new AppearanceObject();
    }

    public partial class RepositoryItemZoomTrackBar : RepositoryItemTrackBar
    {
        public int Middle { get; set; }
    }
}

namespace DevExpress.XtraRichEdit.Design
{
    public partial class RepositoryItemAlignment : DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit
    {
        public bool HasArabic { get; set; }
        public bool HasDistribute { get; set; }
        public bool HasThaiDistribute { get; set; }
    }
}
