using BRANELOR_Devices;
using Tools;

namespace Scroll_Msg_Editor.Main_View
{
    // CLIENT APPLICATION interface

    interface ISettings
    {
        byte[] ToArray();
        int Length { get; }
    }

    enum pkt
    {
        pktACK = 6,
        pktNACK = 21,
        pktDeviceInfoReq = 32,
        pktDeviceInfoRet = 33,
        pktDeviceReset = 34,
        pktSettingsReq = 35,
        pktSettings = 36,
        pktMessageFileHdr = 48,
        pktMessageFileData = 49,
        pktMessageFileReq = 50,
        pktMessageFileCmplt = 61,
        pktMessageFileEraseReq = 51,
        pktMessageFileEraseBsy = 52,
        pktMessageFileEraseDone = 53,
        pktMessageHdr = 54,
        pktMessageData = 55,
        pktMessageFileVerifyReq = 58,
        pktMessageFileVerifyBsy = 59,
        pktMessageFileVerifyDone = 60,
        pktFileReq2 = 66,
        pktFileHdr2 = 64,
        pktFileData2 = 65,
        pktFileEraseReq = 67,
        pktFileEraseBsy = 68,
        pktFileEraseDone = 69,
    }
}
