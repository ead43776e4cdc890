/*
 * Declares the settings contract the device code serializes, a byte array plus its length, and the
 * numeric packet codes of the device protocol.
 */
using Tools;

namespace Scroll_Msg_Editor.Main_View
{
    // CLIENT APPLICATION interface

    interface ISettings
    {
        byte[] ToArray();
        int Length { get; }
    }

    /// <summary>
    /// ACK 6 and NACK 21 match the ASCII ACK and NAK control codes; the other values are
    /// protocol-specific.
    /// </summary>
    enum pkt
    {
        ACK = 6,
        NACK = 21,
        system_info_req = 32,
        system_info_rx = 33,
        restart = 34,
        settings_req = 35,
        settings_rx = 36,
        file_hdrrx = 48,
        file_datarx = 49,
        file_req = 50,
        file_saved = 61,
        file_erase = 51,
        erase_busy = 52,
        erase_done = 53,
        msg_hdrrx = 54,
        msg_datarx = 55,
        verify_req = 58,
        verify_busy = 59,
        verify_done = 60,
        file2_req = 66,
        file2_hdrrx = 64,
        file2_datarx = 65,
        file2_erase = 67,
        file2_erase_busy = 68,
        file2_erase_done = 69,
    }
}
