// Stand-in for the native render engine behind the toolkit wrappers (001): raw memory, the
// engine objects kept per native pointer, and the property values the wrappers read and write.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace ArNxtToolkit
{
    /// <summary>Named values of one engine object, kept as invariant text (so XML round-trips).</summary>
    public class ArBag : Dictionary<string, string>
    {
        public float F(string k) { string s; return TryGetValue(k, out s) ? float.Parse(s, CultureInfo.InvariantCulture) : 0f; }
        public int I(string k) { string s; return TryGetValue(k, out s) ? int.Parse(s, CultureInfo.InvariantCulture) : 0; }
        public string S(string k) { string s; return TryGetValue(k, out s) ? s : ""; }
        public void Set(string k, object v) { this[k] = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture); }
        public ArBag Copy() { ArBag b = new ArBag(); foreach (var kv in this) b[kv.Key] = kv.Value; return b; }
        public float[] C(string k)
        {
            float[] c = { 0, 0, 0, 1 };
            string[] p = S(k).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < p.Length && i < 4; i++) c[i] = float.Parse(p[i], CultureInfo.InvariantCulture);
            return c;
        }
        public void SetC(string k, float r, float g, float b, float a) { this[k] = string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R} {3:R}", r, g, b, a); }
    }

    /// <summary>Engine objects with managed state, keyed by their native pointer.</summary>
    public static class ArHeap
    {
        static readonly Dictionary<IntPtr, object> s_objects = new Dictionary<IntPtr, object>();

        public static unsafe T Get<T>(void* p) where T : class
        {
            lock (s_objects) { object o; s_objects.TryGetValue((IntPtr)p, out o); return o as T; }
        }
        public static unsafe T Put<T>(void* p, T o) { lock (s_objects) s_objects[(IntPtr)p] = o; return o; }
        public static unsafe void Remove(void* p) { lock (s_objects) s_objects.Remove((IntPtr)p); }

        /// <summary>The value bag of an engine object (for a material, its current tree node).</summary>
        public static unsafe ArBag BagOf(void* p)
        {
            object o = Get<object>(p);
            if (o is ArBag) return (ArBag)o;
            if (o is IArBagOwner) return ((IArBagOwner)o).Bag;
            return Put(p, new ArBag());
        }
    }

    public interface IArBagOwner { ArBag Bag { get; } }

    /// <summary>The allocation entry points the wrappers call around native constructors.</summary>
    public static unsafe class OperatorStubs
    {
        public static void* op_new(uint size)
        {
            IntPtr p = Marshal.AllocHGlobal((int)size);
            byte* b = (byte*)p;
            for (uint i = 0; i < size; i++) b[i] = 0;
            return (void*)p;
        }

        public static void op_delete(void* p)
        {
            if (p == null) return;
            ArHeap.Remove(p);
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>Releases storage whose in-place construction threw.</summary>
        public static void ___CxxCallUnwindDelDtor(delegate*<void*, void> del, void* p) { del(p); }
    }

    /// <summary>Engine calls of the wrappers; the per-area parts live in the other files.</summary>
    public static unsafe partial class NativeMethods
    {
        public static void* OperatorNew(uint size) { return OperatorStubs.op_new(size); }
        public static void OperatorDelete(void* p) { OperatorStubs.op_delete(p); }

        public static float ArObj_GetF(void* p, string k) { return ArHeap.BagOf(p).F(k); }
        public static void ArObj_SetF(void* p, string k, float v) { ArHeap.BagOf(p).Set(k, v); }
        public static int ArObj_GetI(void* p, string k) { return ArHeap.BagOf(p).I(k); }
        public static void ArObj_SetI(void* p, string k, int v) { ArHeap.BagOf(p).Set(k, v); }
        public static string ArObj_GetS(void* p, string k) { return ArHeap.BagOf(p).S(k); }
        public static void ArObj_SetS(void* p, string k, string v) { ArHeap.BagOf(p)[k] = v ?? ""; }
        public static void ArObj_GetC(void* p, string k, float* c) { float[] v = ArHeap.BagOf(p).C(k); for (int i = 0; i < 4; i++) c[i] = v[i]; }
        public static void ArObj_SetC(void* p, string k, float r, float g, float b, float a) { ArHeap.BagOf(p).SetC(k, r, g, b, a); }
        /// <summary>Copies the values of src into dst (dst's old values are dropped).</summary>
        public static void ArObj_Copy(void* dst, void* src) { ArHeap.Put(dst, ArHeap.BagOf(src).Copy()); }

        public static void ArSpinlock_Acquire(CArSpinlock* p, int iSpin, int msSleep)
        {
            for (int n = 0; System.Threading.Interlocked.CompareExchange(ref p->m_iLock, 1, 0) != 0; n++)
            {
                if (n >= iSpin) { System.Threading.Thread.Sleep(msSleep); n = 0; }
            }
        }

        public static void ArSpinlock_Release(CArSpinlock* p) { System.Threading.Interlocked.Exchange(ref p->m_iLock, 0); }

        public static CArMapping* ArMapping_ArMapping(CArMapping* p)
        {
            p->m_zz = 1f; p->m_xx = 1f; p->m_iType = 1;
            return p;
        }

        public static void ArMapping__ArMapping(CArMapping* p) { }

        /// <summary>Sets the type (kDefault..kUV) with the default frame; returns 1, or 0 for an unknown type.</summary>
        public static int ArMapping_Init(CArMapping* p, int iType, int a, int b, int c, int d)
        {
            if (iType < 1 || iType > 7) return 0;
            ArMapping_ArMapping(p);
            p->m_x = p->m_y = p->m_z = 0f;
            p->m_iType = iType;
            p->m_iHasMatrix = 0;
            return 1;
        }
    }

    /// <summary>A test entry point: fails the way a crash in the engine would.</summary>
    public static class ArCrash
    {
        public static void Crash() { throw new AccessViolationException("Attempted to read or write protected memory (engine test crash)."); }
    }
}
