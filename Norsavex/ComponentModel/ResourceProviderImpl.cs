namespace Norsavex.ComponentModel
{
    using System;

    /// <summary>
    /// Serves the resources of one form or panel to its layout markup.
    /// </summary>
    public sealed class ResourceProviderImpl : IResourceProvider, IDisposable
    {
        private readonly ResourceCollection resources = new ResourceCollection();

        public ResourceCollection Resources => resources;

        public bool TryGetResource(object key, out Resource resource)
        {
            if (key != null && resources.Contains(key))
            {
                resource = resources[key];
                return true;
            }
            resource = null;
            return false;
        }

        /// <summary>
        /// Lets go of the resources; their values may be shared, so they are not disposed.
        /// </summary>
        public void Dispose()
        {
            resources.Clear();
        }
    }
}
