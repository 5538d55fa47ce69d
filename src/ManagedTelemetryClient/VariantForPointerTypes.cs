using System.Runtime.InteropServices;

#pragma warning disable IDE1006 // Naming Styles

namespace ManagedTelemetryClient;

[StructLayout(LayoutKind.Sequential)]
public struct VariantForPointerTypes // On x64 same as VARIANT on other architectures
{
    public UInt16 vt;
    public UInt16 wReserved1;
    public UInt16 wReserved2;
    public UInt16 wReserved3;
    public IntPtr data1;
    public IntPtr data2;
}
