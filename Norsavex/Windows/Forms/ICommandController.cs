/*
 * Command state with change notification: readiness, image, text and shortcut. SetHandler and
 * SetParameter supply an Action<object> and its argument, Run returns a bool, and Bind returns a
 * cookie that Unbind takes back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface ICommandController : INotifyPropertyChanged
    {
        bool IsReady { get; set; }
        Image Image { get; set; }
        Keys Shortcut { get; }
        string Text { get; set; }
        object Bind(object target, IEnumerable<PropertyLink> links);
        bool Run(object param);
        void SetHandler(Action<object> handler);
        void SetParameter(object param);
        void Unbind(object target, object cookie);
    }
}
