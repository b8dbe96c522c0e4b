// How a mailed item was obtained.
public enum CouponType
{
    NONE,
    BUY,
}
