/*
 * Adds a read-only Type string to the members inherited from IArBase.
 */
using System;

namespace ArNxtToolkit
{
    public interface IArBroadPlantDef : IArBase
    {
        string Type { get; }
    }
}
