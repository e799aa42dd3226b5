/*
 * Gets and puts byte arrays keyed by Guid.
 */
using System;

namespace Norsavex.ComponentModel
{
    public interface IStorage
    {
        byte[] Get(Guid id);
        void Put(Guid id, byte[] data);
    }
}
