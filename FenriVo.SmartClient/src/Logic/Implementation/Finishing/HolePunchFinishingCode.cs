/*
 * Three-bit field at bits 5 to 7 holding n<<5, e.g. ThreeHolePunch is 3<<5 = 0x60 and the top
 * value 7<<5 is 0xE0.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Finishing
{
    public enum HolePunchFinishingCode : ulong
    {
        NoHolePunch = 0 << 5,
        OneHolePunch = 1 << 5,
        TwoHolePunch = 2 << 5,
        ThreeHolePunch = 3 << 5,
        FourHolePunch = 4 << 5,
        ProfessionalPunch = 5 << 5,
        C0_Reserved_Punch = 6 << 5,
        E0_Reserved_Punch = 7 << 5 
    }
}
