// Stand-in for DevExpress XtraWaitForm (not the vendor's code): hands on to System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraWaitForm
{
    // A panel showing a bold caption over a description.
    public class ProgressPanel : Panel
    {
        private readonly Label _caption;
        private readonly Label _description;

        /// <summary>
        /// Unlike the DevExpress ProgressPanel, this stub shows no animated wait indicator and
        /// never applies AppearanceDescription.
        /// </summary>
        public ProgressPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            _caption = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold) };
            _description = new Label { Dock = DockStyle.Fill };
            Controls.Add(_description);
            Controls.Add(_caption);
            Appearance.Changed += (s, e) => BackColor = Appearance.EffectiveBackColor;
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public AppearanceObject AppearanceDescription { get; } = new AppearanceObject();

        public string Caption
        {
            get => _caption.Text;
            set => _caption.Text = value;
        }

        public string Description
        {
            get => _description.Text;
            set => _description.Text = value;
        }
    }
}
