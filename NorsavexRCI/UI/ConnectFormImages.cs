/*
 * Supplies the toolbar and tree images for the connection UI, rendered from embedded SVG resources
 * by Shared.CreateSvgImage at fixed pixel sizes. Every image is created once during type
 * initialization, and each property returns that same instance on every read, so all callers share
 * them.
 */
using System.IO;
using System.Drawing;
using Svg;

namespace Norsavex.RCI.UI {
    public static class ConnectFormImages {
        /// <summary>
        /// Resource namespace prefix that is combined with each file name to locate the SVG.
        /// </summary>
        const string Path = "Norsavex.RCI.UI.Connection";
        static readonly Size IconSize = new Size(24, 24);
        /// <summary>
        /// Smaller size used for tree node images, below the 24×24 button icons.
        /// </summary>
        static readonly Size TreeIconSize = new Size(20, 20);

        public static Image Copy { get; } = Shared.CreateSvgImage(Path, "copy-svgrepo-com.svg", IconSize);                
        public static Image Password { get; } = Shared.CreateSvgImage(Path, "password-svgrepo-com.svg", IconSize);                
        public static Image Clear { get; } = Shared.CreateSvgImage(Path, "clear-svgrepo-com.svg", IconSize);
        public static Image AddToContacts { get; } = Shared.CreateSvgImage(Path, "contacts-svgrepo-com.svg", IconSize);
        public static Image Control { get; } = Shared.CreateSvgImage(Path, "monitor-transfer-svgrepo-com.svg", IconSize);        
        public static Image FileTransfer { get; } = Shared.CreateSvgImage(Path, "folder-transfer-svgrepo-com.svg", IconSize);
        public static Image AddFolder { get; } = Shared.CreateSvgImage(Path, "add-folder-outlined-interface-button-svgrepo-com.svg", IconSize);
        public static Image AddComputer { get; } = Shared.CreateSvgImage(Path, "device-svgrepo-com.svg", IconSize);
        public static Image Edit { get; } = Shared.CreateSvgImage(Path, "edit-svgrepo-com.svg", IconSize);
        public static Image Delete { get; } = Shared.CreateSvgImage(Path, "delete-svgrepo-com.svg", IconSize);

        public static Image Folder { get; }= Shared.CreateSvgImage(Path, "open-folder-svgrepo-com.svg", TreeIconSize);
        public static Image ComputerOffline { get; } = Shared.CreateSvgImage(Path, "monitor-svgrepo-offline-com.svg", TreeIconSize);
        public static Image ComputerOnline { get; } = Shared.CreateSvgImage(Path, "monitor-svgrepo-online-com.svg", TreeIconSize);
        /// <summary>
        /// Loaded from a different resource namespace than the rest. An exception from any
        /// initializer surfaces as a TypeInitializationException on first use of the class.
        /// </summary>
        public static Image Settings { get; } = Shared.CreateSvgImage("Norsavex.RCI.UI.ctl.lib", "SettingsButton.svg", TreeIconSize);
    }
}
