/*
 * Defines the toolkit's integer error codes, with zero as the unspecified code and memory failures
 * in the range -11000 to -10000.
 */
namespace ArNxtToolkit
{
    /// <summary>
    /// The Error Codes
    /// </summary>
    public enum ArNxtError
    {
        kMemoryBitmap = -10005,
        kMemoryHdr = -10004,
        kMemoryFrameBuffer = -10003,
        kMemoryModelPrep = -10002,
        kMemoryModel = -10001,
        kMemoryUnspecified = -10000,
        /// <summary>
        /// kMemoryMin and kMemoryMax bound that range, so kMemoryBitmap (-10005) falls inside it;
        /// kMemoryMax and kCatastrophic are the same value as kMemoryUnspecified.
        /// </summary>
        kMemoryMin = -11000,
        kMemoryMax = kMemoryUnspecified,
        kCatastrophic = kMemoryUnspecified,
        kBadTriangle = -100,
        kUnspecified = 0,
        kNullInputPointer = -200000,
    };
}
