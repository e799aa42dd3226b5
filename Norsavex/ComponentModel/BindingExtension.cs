/*
 * Markup extension registered under the keyword "Binding" that turns key-value text into binding
 * settings, then registers a binding on the target through the BindingContext of an
 * IBindingContextProvider. Parse reads Path, Mode, UpdateMode, UseTypeConverter, Source, Converter
 * and Parameter. Mode and UpdateMode default to attributes on the target property. Source,
 * Converter and Parameter may be nested markup extensions, and if any of them asks to be delayed,
 * the whole binding reports delay. ProvideValueCore returns false on every path with a null value,
 * and its effect is the Bind call.
 */
using System;
using System.ComponentModel;
using Norsavex.Xaml;
using Norsavex.Xaml.Extensions;

namespace Norsavex.ComponentModel {

    public sealed class BindingExtension : MarkupExtension {
        private const string KeyWord = "Binding";
        private const string PathProp = "Path";
        private const string ModeProp = "Mode";
        private const string UpdateModeProp = "UpdateMode";
        private const string UseTypeConverterProp = "UseTypeConverter";
        private const string SourceProp = "Source";
        private const string ConverterProp = "Converter";
        private const string ParameterProp = "Parameter";

        /// <summary>
        /// Descriptors for the properties that can hold nested markup; each is passed to
        /// ShouldDelay with the matching nested extension.
        /// </summary>
        private static readonly PropertyDescriptor SourceProperty = TypeDescriptor.GetProperties(typeof(BindingExtension)).Find("Source", true);
        private static readonly PropertyDescriptor ConverterProperty = TypeDescriptor.GetProperties(typeof(BindingExtension)).Find("Converter", true);
        private static readonly PropertyDescriptor ParameterProperty = TypeDescriptor.GetProperties(typeof(BindingExtension)).Find("Parameter", true);

        /// <summary>
        /// Nullable backing fields: an unset mode reads as the enum's default value, and an unset
        /// update mode reads as Manual.
        /// </summary>
        private BindingMode? mode;
        private UpdateMode? updateMode;
        /// <summary>
        /// Set during Parse when a nested Source, Converter or Parameter extension asks to be
        /// delayed; ShouldDelayCore returns it unchanged.
        /// </summary>
        private bool shouldDelay;

        public BindingExtension() {
        }

        /// <summary>
        /// Private, so only the factory in Register uses it; it hands the markup text to the base
        /// constructor.
        /// </summary>
        private BindingExtension(string value)
           : base(value) {
        }

        public string Path { get; set; }

        public BindingMode Mode {
            get => mode.GetValueOrDefault();
            set => mode = value;
        }

        public UpdateMode UpdateMode {
            get => updateMode ?? UpdateMode.Manual;
            set => updateMode = value;
        }

        public bool UseTypeConverter { get; set; }

        public object Source { get; set; }

        public IValueConverter Converter { get; set; }

        public object Parameter { get; set; }

        protected override void Parse(PropertyDescriptor property, DeserializationContext context, string text) {
            KeyValueParser parser = new KeyValueParser();
            parser.Parse(text);
            // When no Path key is present, the parser's Default value is used as the path.
            Path = parser.GetString(PathProp, parser.Default);
            // Without an explicit key, these defaults come from BindingModeAttribute and
            // UpdateModeAttribute on the target property, otherwise OneWay and Manual.
            Mode = parser.GetEnum(ModeProp, GetDefaultBindingMode(property));
            UpdateMode = parser.GetEnum(UpdateModeProp, GetDefaultUpdateMode(property));
            UseTypeConverter = parser.GetBool(UseTypeConverterProp, false);

            // One context built from this extension and the outer context is shared by all three
            // nested-markup checks.
            var proxy = new DeserializationContext(this, context);
            MarkupExtension sourceMarkup = parser.GetMarkupExtension(SourceProp, null);
            // Plain text is stored as a string Source; nested markup is not evaluated here, only
            // asked whether it needs delay.
            if (sourceMarkup == null) {
                Source = parser.GetString(SourceProp, null);
            }
            else {
                shouldDelay = ShouldDelay(sourceMarkup, SourceProperty, proxy);
            }
            // Converter has no plain-text form: without nested markup it keeps its current value.
            MarkupExtension converterMarkup = parser.GetMarkupExtension(ConverterProp, null);
            if (converterMarkup != null) {
                // ShouldDelay sits before the || so every nested extension is checked even after
                // an earlier one already asked for delay.
                shouldDelay = (ShouldDelay(converterMarkup, ConverterProperty, proxy) || shouldDelay);
            }
            MarkupExtension parameterMarkup = parser.GetMarkupExtension(ParameterProp, null);
            if (parameterMarkup == null) {
                Parameter = parser.GetString(ParameterProp, null);
            }
            else {
                shouldDelay = (ShouldDelay(parameterMarkup, ParameterProperty, proxy) || shouldDelay);
            }
        }

        protected override bool ShouldDelayCore(PropertyDescriptor property, DeserializationContext context) {
            return shouldDelay;
        }

        /// <summary>
        /// A value can be provided only when there is a target instance and an
        /// IBindingContextProvider is available.
        /// </summary>
        protected override bool CanProvideValueCore(PropertyDescriptor property, DeserializationContext context) {
            return context.Instance != null &&
                ServiceProvider.GetService<IBindingContextProvider>(context) != null;
        }

        protected override bool ProvideValueCore(PropertyDescriptor property, DeserializationContext context, out object value) {
            value = null;
            object targetObject = context.Instance;
            IBindingContextProvider provider = ServiceProvider.GetService<IBindingContextProvider>(context);
            if (provider == null) {
                return false;
            }
            BindingContext bindingContext = provider.BindingContext;
            if (bindingContext == null) {
                return false;
            }
            // Binds the target property to Source and Path with an empty list of extra sources.
            bindingContext.Bind(targetObject, new BindingInformation(property, Mode, UpdateMode, UseTypeConverter, Converter, Parameter), new BindingDataSource(Source, Path), Array.Empty<BindingDataSource>());
            return false;
        }

        private static UpdateMode GetDefaultUpdateMode(MemberDescriptor memberDescriptor) {
            // Manual is used when the property has no UpdateModeAttribute.
            UpdateModeAttribute updateModeAttribute = (UpdateModeAttribute)memberDescriptor.Attributes[typeof(UpdateModeAttribute)];
            return updateModeAttribute != null ? updateModeAttribute.Mode : UpdateMode.Manual;
        }

        private static BindingMode GetDefaultBindingMode(MemberDescriptor memberDescriptor) {
            // OneWay is used when the property has no BindingModeAttribute.
            BindingModeAttribute bindingModeAttribute = (BindingModeAttribute)memberDescriptor.Attributes[typeof(BindingModeAttribute)];
            return bindingModeAttribute != null ? bindingModeAttribute.Mode : BindingMode.OneWay;
        }

        public static void Register() {
            // The factory builds a fresh BindingExtension from each piece of markup text found
            // under the keyword.
            Register(KeyWord, s => new BindingExtension(s));
        }

    }

}
