/*
 * Declares a callback that takes a switch value and a message, plus the enum that supplies those
 * switch values.
 */
using System.Windows.Forms;
using RT2_5.Models;

namespace RT_QBOnlineLink
{
    public delegate void MainMessagePumpEvent(MessagePumpSwitchEnum switchEnum, string message);

    public enum MessagePumpSwitchEnum
    {
        None = 0,
        bgwQbSync = 1
    }
}
