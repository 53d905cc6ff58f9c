/*
 * Makes a SimpleButton with the Success fill colour and white text, added to the given container,
 * which then disposes it when the container itself is disposed.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace RT_CoreUi.Controls
{
    public class SimpleButton_Success : SimpleButton
    {
        public SimpleButton_Success(IContainer container)
        {
            container.Add(this);
            Appearance.BackColor = DXSkinColors.FillColors.Success;
            Appearance.Options.UseBackColor = true;
            ForeColor = Color.White;
        }
    }
}
