/*
 * Makes a SimpleButton with the Primary fill colour and white text; UseBackColor is switched on so
 * the colour takes effect, and the button joins the given container.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace RT_CoreUi.Controls
{
    public class SimpleButton_Primary : SimpleButton
    {
        public SimpleButton_Primary(IContainer container)
        {
            container.Add(this);
            Appearance.BackColor = DXSkinColors.FillColors.Primary;
            Appearance.Options.UseBackColor = true;
            ForeColor = Color.White;
        }
    }
}
