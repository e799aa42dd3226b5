/*
 * Process-wide service that answers appearance queries and tells registered listeners when
 * appearances may have changed. With no provider assigned, every query returns one lazily built
 * default whose font is the system icon-title font, and system user-preference changes drive the
 * notifications. Once a provider is assigned, both queries and change events come from it instead.
 * A single private instance holds the listener list and the current source, and the static methods
 * forward to it.
 */
namespace Norsavex.Windows.Forms {
   using Norsavex.ComponentModel;
   using System;
   using System.Collections.Generic;
   using System.Drawing;

   public class AppearanceProvider : Entity {
      private static readonly AppearanceProvider Instance = new AppearanceProvider();

      private readonly IList<IAppearanceChangeListener> listeners;
      private IAppearanceProvider? impl;
      private Appearance? @default;

      private AppearanceProvider() {
         listeners = new List<IAppearanceChangeListener>();
         WireEvents(true);
      }

      /// <summary>
      /// Built on first use and cleared by a General or VisualStyle preference change, so the next
      /// read picks up the current system font.
      /// </summary>
      private Appearance Default => @default ??= new Appearance(SystemFonts.IconTitleFont, backColor: null, foreColor: null);

      /// <summary>
      /// Unsubscribes from the old source before swapping and subscribes to the new one, so only
      /// one source raises notifications at a time; assigning the same provider again does nothing.
      /// </summary>
      private void AssignImpl(IAppearanceProvider appearanceProvider) {
         if (!Equals(impl, appearanceProvider)) {
            WireEvents(false);
            impl = appearanceProvider;
            WireEvents(true);
            OnImplChanged();
         }
      }

      private Appearance GetAppearanceImpl(IAppearancable appearancable) {
         return impl == null ? GetAppearanceImplDefault(appearancable) : impl.GetAppearance(appearancable);
      }

      private Appearance GetAppearanceImplDefault(IAppearancable appearancable) => Default;

      private void AddChangeListenerImpl(IAppearanceChangeListener listener) {
         if (listener == null) {
            throw new ArgumentNullException(nameof(listener));
         }
         lock (listeners) {
            if (!listeners.Contains(listener)) {
               listeners.Add(listener);
            }
         }
      }

      private void RemoveChangeListenerImpl(IAppearanceChangeListener listener) {
         lock (listeners) {
            listeners.Remove(listener);
         }
      }

      private void WireEvents(bool wire) {
         if (wire) {
            if (impl == null) {
               Microsoft.Win32.SystemEvents.UserPreferenceChanged += SystemEventsUserPreferenceChanged;
            } else {
               impl.Changed += ImplChanged;
            }
         } else {
            if (impl == null) {
               Microsoft.Win32.SystemEvents.UserPreferenceChanged -= SystemEventsUserPreferenceChanged;
            } else {
               impl.Changed -= ImplChanged;
            }
         }
      }

      /// <summary>
      /// Copies the listeners under the lock and calls them outside it, so a listener may add or
      /// remove listeners during its callback without disturbing the loop.
      /// </summary>
      private void OnImplChanged() {
         List<IAppearanceChangeListener> snapshot;
         lock (listeners) {
            snapshot = new List<IAppearanceChangeListener>(listeners);
         }
         foreach (IAppearanceChangeListener listener in snapshot) {
            listener.Changed();
         }
      }

      private void ImplChanged(object? sender, EventArgs e) => OnImplChanged();

      private void SystemEventsUserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e) {
         Microsoft.Win32.UserPreferenceCategory category = e.Category;
         // Only General and VisualStyle changes drop the cached default and notify listeners;
         // other categories are ignored.
         if (category == Microsoft.Win32.UserPreferenceCategory.General || category == Microsoft.Win32.UserPreferenceCategory.VisualStyle) {
            @default = null;
            OnImplChanged();
         }
      }

      public static void Assign(IAppearanceProvider appearanceProvider) => Instance.AssignImpl(appearanceProvider);
      public static Appearance GetAppearance(IAppearancable appearancable) => Instance.GetAppearanceImpl(appearancable);
      public static void AddChangeListener(IAppearanceChangeListener listener) => Instance.AddChangeListenerImpl(listener);
      public static void RemoveChangeListener(IAppearanceChangeListener listener) => Instance.RemoveChangeListenerImpl(listener);
   }
}
