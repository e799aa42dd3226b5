/*
 * Per-owner map of overridden appearance values keyed by AppearanceKey, with a nestable lock that
 * silently drops overrides while held. The static helpers accept a null store and then do nothing
 * or report no override.
 */
namespace Norsavex.Windows.Forms {
   using System.Collections.Generic;

   public sealed class PropertyStore {
      private readonly IDictionary<AppearanceKey, object?> store;
      /// <summary>
      /// Lock depth: each Lock adds one and Unlock never takes it below zero, so two Locks need two
      /// Unlocks before overrides apply again.
      /// </summary>
      private int locked;

      public PropertyStore() {
         store = new Dictionary<AppearanceKey, object?>(7);
      }

      public void Lock() => locked++;

      public void Unlock() {
         if (locked > 0) {
            locked--;
         }
      }

      private void OverrideProperty(AppearanceKey key, object? value) {
         if (locked == 0) {
            store[key] = value;
         }
      }

      private bool IsOverriddenProperty(AppearanceKey key) => store.ContainsKey(key);

      private void ResetProperty(AppearanceKey key) => store.Remove(key);

      /// <summary>
      /// Falls back to the given default only when no override exists; a stored value, null
      /// included, is cast to TValue.
      /// </summary>
      public TValue GetProperty<TValue>(AppearanceKey key, TValue @default) => store.TryGetValue(key, out object? value) ? (TValue)value! : @default;

      public static void Lock(PropertyStore store) => store?.Lock();

      public static void Unlock(PropertyStore store) => store?.Unlock();

      public static bool IsOverriddenProperty(PropertyStore store, AppearanceKey key) => store != null && store.IsOverriddenProperty(key);

      public static void OverrideProperty(PropertyStore store, AppearanceKey key, object? value) => store?.OverrideProperty(key, value);

      public static void ResetProperty(PropertyStore store, AppearanceKey key) => store?.ResetProperty(key);
   }
}
