/*
 * Makes a SimpleButton with the Danger fill colour and white text, added to the given container so
 * that disposing the container disposes the button too.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace RT_CoreUi.Controls
{
    public class SimpleButton_Danger : SimpleButton
    {
        public SimpleButton_Danger(IContainer container)
        {
            container.Add(this);
            Appearance.BackColor = DXSkinColors.FillColors.Danger;
            Appearance.Options.UseBackColor = true;
            ForeColor = Color.White;
        }
    }
}
