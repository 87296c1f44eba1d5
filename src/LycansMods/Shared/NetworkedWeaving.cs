namespace LycansMods.Shared;

public static unsafe class NetworkedWeaving
{
    public static int GetInt(int* ptr, int offset) => ptr[offset];
    public static void SetInt(int* ptr, int offset, int value) => ptr[offset] = value;
    public static bool GetBool(int* ptr, int offset) => ptr[offset] != 0;
    public static void SetBool(int* ptr, int offset, bool value) => ptr[offset] = value ? 1 : 0;
}
