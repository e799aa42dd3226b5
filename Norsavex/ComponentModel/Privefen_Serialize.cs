/*
 * Stores objects as XML in an IStorage keyed by their Id. Save has the instance write itself
 * through an XmlWriter and stores the bytes. Load fetches the bytes and has the instance read
 * itself through an XmlReader validated against a schema embedded beside StableObject.
 * StringProperty is a string-valued PropertyBase whose XML element is named String.
 */
using System;
using System.IO;
using System.Xml;

namespace Norsavex.ComponentModel {
    public sealed class StableObjectStoreImpl : IStableObjectStore {
        private readonly IStorage storage;

        /// <summary>
        /// Private, so instances come only from Create, and every one passes this null check.
        /// </summary>
        private StableObjectStoreImpl(IStorage storage) {
            if (storage == null) {
                throw new ArgumentNullException("storage");
            }

            this.storage = storage;
        }

        private byte[] GetData(Guid id) {
            return this.storage.Get(id);
        }

        private void PutData(Guid id, byte[] data) {
            this.storage.Put(id, data);
        }

        public void Load(StableObject instance) {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }

            Read(instance, this.GetData(instance.Id));
        }

        public void Save(StableObject instance) {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }

            this.PutData(instance.Id, Write(instance));
        }

        public static IStableObjectStore Create(IStorage storage) {
            return new StableObjectStoreImpl(storage);
        }

        #region read/write

        /// <summary>
        /// Built once in the static initializer; a missing schema resource throws there and reaches
        /// callers as a TypeInitializationException.
        /// </summary>
        private static readonly XmlReaderSettings ReaderSettings = CreateXmlReaderSettings();
        /// <summary>
        /// UTF-8 without a byte order mark and with no XML declaration, so the stored bytes start
        /// at the root element.
        /// </summary>
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings() {
            Encoding = new System.Text.UTF8Encoding(false),
            OmitXmlDeclaration = true
        };

        private static XmlReaderSettings CreateXmlReaderSettings() {
            XmlReaderSettings settings = new XmlReaderSettings() {
                ValidationType = ValidationType.Schema
            };

            // The Type overload resolves the resource name relative to StableObject's namespace.
            Stream stream = typeof(StableObject).Assembly.GetManifestResourceStream(typeof(StableObject), "StableObjects.StableObject.xsd");
            if (stream == null) {
                throw new InvalidOperationException();
            }

            settings.Schemas.Add(System.Xml.Schema.XmlSchema.Read(stream, null));
            return settings;
        }

        private static void Read(IProperty instance, byte[] data) {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }

            // When there is no stored data, the instance keeps its current values.
            if (data == null || data.Length == 0) {            
                return;
            }

            // Malformed XML raises XmlException, which is swallowed, so Load can leave the
            // instance partly read.
            try {
                using (MemoryStream rawStream = new MemoryStream(data)) {
                    using (XmlReader xmlReader = XmlReader.Create(rawStream, ReaderSettings)) {
                        xmlReader.MoveToNextElement();
                        if (!xmlReader.EOF) {
                            instance.Read(xmlReader);
                        }
                    }
                }
            }
            catch (XmlException) {
            }
        }

        private static byte[] Write(IProperty instance) {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }

            using (MemoryStream rawStream = new MemoryStream()) {
                // The writer is disposed before the stream is read so its buffered output is
                // flushed; CloseOutput defaults to false, so the stream stays open.
                using (XmlWriter xmlWriter = XmlWriter.Create(rawStream, WriterSettings)) {
                    instance.Write(xmlWriter);
                }
                rawStream.Position = 0;
                byte[] data = new byte[rawStream.Length];
                rawStream.Read(data, 0, (int)rawStream.Length);
                return data;
            }
        }

        #endregion
    }

    public class StringProperty : PropertyBase<String> {
        /// <summary>
        /// The cast chooses the base overload that takes a ShouldSerializePropertyHandler; a bare
        /// null could also match the string overload.
        /// </summary>
        public StringProperty(Guid id) : base(id, (ShouldSerializePropertyHandler)null) {
        }

        public StringProperty(Guid id, string defaultValue) : base(id, defaultValue) {
        }

        protected sealed override string ElementName {
            get { return "String"; }
        }

        protected override string ValueInternal {
            get { return Value; }
            set { Value = value; }
        }
    }
}
