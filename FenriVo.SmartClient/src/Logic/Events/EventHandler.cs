/*
 * Event delegate with a strongly typed sender instead of object; the arguments must still derive
 * from EventArgs.
 */
using System;

namespace FenriVo.SmartClient.Logic.Events
{
    public delegate void EventHandler<TSender, TEventArgs>(TSender sender, TEventArgs args) where TEventArgs : EventArgs;
}
