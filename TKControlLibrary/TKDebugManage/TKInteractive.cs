/*
 * Holds static state for the debug workflow that any code can read or write: device and chip
 * strings, configuration and hex text, the current step from a three-value enum, a shared channel
 * setting control, and the channel number being debugged.
 */
namespace TKControlLibrary.TKDebugManage
{
    public static class TKInteractive
    {
        public enum InteractiveState { One,Two,Three}

        public static string device;
        public static string chip;
        public static string vtk;
        public static string icdsel;
        public static string chipinfo;
        public static string Configdata;
        public static string Hex;
        public static InteractiveState Interactive_Now_State;
        public static TKInteractiveControl.ChannelSetControl stepTwoform_channelSetControl;
        public static int now_debug_Channel_no;
    }
}
