/*
 * Describes a decal through read-only values: projection and flag integers, strength and bump, a
 * location placed with X and Y axis vectors, three axis scales and a material.
 */
using System;

namespace ArNxtToolkit
{
    public interface IArDecal
    {
        int Projection { get; }

        int Flags { get; }

        float Strength { get; }

        float Bump { get; }

        ArNxt3fPoint Location { get; }

        ArNxt3fVector XAxis { get; }

        ArNxt3fVector YAxis { get; }

        MArMaterial Material { get; }

        float XScale { get; }

        float YScale { get; }

        float ZScale { get; }
    }
}
