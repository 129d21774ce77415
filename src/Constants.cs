/// <summary>
/// Two sets of integer flags, each a distinct power of two, so several can be combined with bitwise
/// OR into one mask and tested separately: the EXTYPE values and the RANDOM selection values.
/// </summary>
public class Constants
{
        public const int EXTYPE_SIT=0x01;       //  1
        public const int EXTYPE_STAND=0x02;     //  2
        public const int EXTYPE_RUBBERBAND=0x04;//  4
        public const int EXTYPE_STICK=0x08;     //  8
        public const int EXTYPE_MENTAL=0x10;    // 16
        public const int EXTYPE_WEIGHT=0x20;    // 32


    // User's can combine what groups to play on random case
    public const int RANDOM_FAVOURITES=1;
    public const int RANDOM_GROUPS=2;
    public const int RANDOM_SITTING=4;
    public const int RANDOM_STANDING=8;
    public const int RANDOM_BODY_GROUPS=16;


}
