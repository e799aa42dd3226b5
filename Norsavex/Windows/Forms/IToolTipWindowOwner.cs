namespace Norsavex.Windows.Forms
{
    using System.Windows.Forms;

    /// <summary>
    /// The control a ToolTipWindow shows its tips for; it is told when a tip shows and when it
    /// goes.
    /// </summary>
    internal interface IToolTipWindowOwner
    {
        IWin32Window Window { get; }

        void ProcessShow();

        void ProcessPop();
    }
}
