/*
 * Exposes a light's settings to COM as read-only getters. These are int codes for geometry,
 * distribution, luminaire, flags and symmetry, and a position and orientation given as point and
 * vector types. They also include photometric and size floats, a color, a file name, and on and
 * visible flags, plus XML export through two ToXMLString overloads. Bool results and the bool
 * argument are marshaled as one byte. Every member except the parameterless ToXMLString has a
 * fixed dispatch id.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArLight
    [ComVisibleAttribute(true)] 
    public interface IArLight : IArBase
    {
        #region Properties
        /// <summary>
        /// Geometry and Distribution are bare int codes. No enum for either is declared here.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2001)]
        int Geometry
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2002)]
        int Distribution
        {
            get;
        }
        /// <summary>
        /// Location and Target use the point type, while Direction and XAxis use the vector type.
        /// The interface does not derive Direction from Target minus Location, so each value is
        /// read on its own.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2003)]
        ArNxt3fPoint Location
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2004)]
        ArNxt3fVector Direction
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2005)]
        ArNxt3fPoint Target
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2006)]
        ArNxt3fVector XAxis
        {
            get;
        }
        /// <summary>
        /// Flux and Watts are independent getters. This interface does not convert one into the
        /// other.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2007)]
        float Flux
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2008)]
        float Watts
        {
            get;
        }
        /// <summary>
        /// ColorTemp, Color and UseObjectColor are three separate reads. Any choice between them is
        /// made by the caller or the implementer.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2009)]
        float ColorTemp
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2010)]
        ArNxtColor Color
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2011)]
        bool UseObjectColor
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Beam and Field are independent floats. Nothing here enforces an order between them.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2012)]
        float Beam
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2013)]
        float Field
        {
            get;
        }
        /// <summary>
        /// Radius, Length and Width are all exposed whatever Geometry returns. The interface does
        /// not say which of them apply to a given geometry.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2014)]
        float Radius
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2015)]
        float Length
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2016)]
        float Width
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2017)]
        int Luminaire
        {
            get;
        }
        /// <summary>
        /// A string file name. Its null or empty behavior is not declared here.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2018)]
        string FileName
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2019)]
        bool On
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2020)]
        bool Visible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// A raw int. No flag constants are declared in this interface.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2021)]
        int Flags
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2022)]
        int Symmetry
        {
            get;
        }
        /// <summary>
        /// Only this overload has a fixed dispatch id, 2111. Its bIncludeHeader argument crosses
        /// COM as a one-byte bool.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(2111)]
        string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader);
        /// <summary>
        /// COM has no overloading, so type-library export gives one of the two ToXMLString methods
        /// a decorated name. Late-bound callers reach this one under the exported name.
        /// </summary>
        [ComVisibleAttribute(true)]
        string ToXMLString();
        #endregion Properties
    }
    #endregion IArLight
}
