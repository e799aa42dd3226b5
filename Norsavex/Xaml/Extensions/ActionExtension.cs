/*
 * Maps keywords to factories for actions that run against the object being deserialized. The
 * static constructor registers the three built-in actions before first use. The deserializer calls
 * TryCreate with an attribute's local name and value, then calls Run with the current context.
 */
namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using System;
    using System.Collections.Generic;

    #endregion

    public abstract class ActionExtension
    {
        private readonly string param;
        /// <summary>
        /// Keys match while ignoring case, so "name" and "NAME" find the same creator.
        /// </summary>
        private static readonly Dictionary<string, Func<string, ActionExtension>> Creators = new Dictionary<string, Func<string, ActionExtension>>(StringComparer.InvariantCultureIgnoreCase);

        static ActionExtension()
        {
            NameAction.Register();
            StyleAction.Register();
            HintAction.Register();
        }

        protected ActionExtension()
        {
        }

        protected ActionExtension(string param)
        {
            this.param = param;
        }

        protected string Param => this.param;

        public static bool TryCreate(string key, string param, out ActionExtension action)
        {
            action = null;
            Func<string, ActionExtension> creator;
            if (Creators.TryGetValue(key, out creator))
                action = creator(param);
            return action != null;
        }

        protected static void Register(string keyWord, Func<string, ActionExtension> creator)
        {
            // Dictionary.Add throws on a duplicate keyword, so each keyword can be registered only
            // once.
            Creators.Add(keyWord, creator);
        }

        public abstract void Run(DeserializationContext context);
    }
}
