/*
 * Markup extension that collects MultiBindingSource children and, with a multi-value converter,
 * binds a target property to several sources at once. It has no inline text form, and
 * ShouldDelayCore always asks for delay. A value is provided only when a converter is set and
 * there are at least two sources. The first source becomes the destination data source, and the
 * rest are passed as extra data sources to BindingContext.Bind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Norsavex.Xaml;
using Norsavex.Xaml.Extensions;

namespace Norsavex.ComponentModel {

    public sealed class MultiBindingExtension : MarkupExtension, IAddChild<MultiBindingSource>, IAddChild {
        private readonly IList<MultiBindingSource> sources;

        public MultiBindingExtension() {
            this.sources = new List<MultiBindingSource>();
        }

        public IMultiValueConverter Converter { get; set; }

        public Object Parameter { get; set; }

        protected override void Parse(PropertyDescriptor property, DeserializationContext context, String text) {
            throw new NotSupportedException();
        }

        protected override Boolean ShouldDelayCore(PropertyDescriptor property, DeserializationContext context) {
            return true;
        }

        protected override Boolean CanProvideValueCore(PropertyDescriptor property, DeserializationContext context) {
            // Requires a converter and more than one source, so the extra-source array built later
            // has at least one entry.
            return (this.Converter != null && this.sources.Count > 1);
        }

        protected override Boolean ProvideValueCore(PropertyDescriptor property, DeserializationContext context, out Object obj) {
            obj = null;
            Object targetObject = context.Instance;
            IBindingContextProvider provider = ServiceProvider.GetService<IBindingContextProvider>(context);
            if (provider == null) {
                return false;
            }
            BindingContext bindingContext = provider.BindingContext;
            if (bindingContext == null) {
                return false;
            }
            // Example with sources A, B and C: A becomes the destination, and dataSources holds B
            // at 0 and C at 1.
            MultiBindingSource source = this.sources[0];
            Int32 count = this.sources.Count;
            var destinationSource = new BindingDataSource(source.Source, source.Path);
            var dataSources = new BindingDataSource[count - 1];
            for (Int32 i = 1, j = 0; i < count; i++, j++) {
                source = this.sources[i];
                dataSources[j] = new BindingDataSource(source.Source, source.Path);
            }

            // Mode is fixed to OneWay and Manual with no type converter; every path returns false,
            // and the Bind call is the effect.
            bindingContext.Bind(targetObject, new BindingInformation(property, BindingMode.OneWay, UpdateMode.Manual, false, this.Converter, this.Parameter), destinationSource, dataSources);
            return false;
        }

        #region IAddChild<MultiBindingSource> Membri di

        public void AddChild(MultiBindingSource child) {
            if (child == null) {
                throw new ArgumentNullException("child");
            }
            this.sources.Add(child);
        }
        #endregion




        #region IAddChild Membri di


        /// <summary>
        /// Any child that is not a MultiBindingSource, including null, throws
        /// InvalidOperationException.
        /// </summary>
        void IAddChild.AddChild(Object child) {
            MultiBindingSource bindingSource = child as MultiBindingSource;
            if (bindingSource == null) {
                throw new InvalidOperationException();
            }
            this.AddChild(bindingSource);
        }

        #endregion


    }

}
