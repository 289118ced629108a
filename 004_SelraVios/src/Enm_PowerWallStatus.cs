/*
 * Status values a power wall operation reports, carried in MyResponse.PWStatus.
 */
namespace SelraVio
{
    public enum PowerWallStatus
    {
        Default,
        AlreadyExists,
        Used,
        Success,
        Failure,
        DeleteError,
        PixelClockError
    }
}
