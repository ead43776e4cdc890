/*
 * Keeps a table of firmware images and reads the information block built into flash images. The
 * constructor fills an INFO table with one row per image and host bootloader pairing; each row
 * holds a customer byte and a product byte split from a 16-bit prod value, plus the flash range,
 * MCU name and baud rate. A KEYS table starts empty and is filled through add_key. get_prod copies
 * the first matching INFO row, and any key for it, into a product_info, while isValidBoot follows
 * the HOSTCUST/HOSTPROD links up to a row that starts at 0x0000. The static helpers work on raw
 * flash bytes: the version byte at block offset 0x08 chooses the offset table that
 * get_id_from_sysinfo, bi_from_sysinfo and sec_bi_from_sysinfo read.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;
using System.Windows;

/*
////////////////////////////////////////////////////////////////
///Leave this description here
////////////////////////////////////////////////////////////////

///Sysinfo is created and overwritten on msg information system
///for any file that has that section


<?xml version="1.0" encoding="UTF-8"?,
<SYSINFO VER="1.0">
<FILE NAME="ms40165.hex" VER="1.19" GALLATRO="0" ASE="255" BUILD="949" DATE="S16,15, 2012" TIME="09,17,27" />
</SYSINFO>
////////////////////////////////////////////////////////////////
*/
public class sysinfo
{
    /// <summary>
    /// Customer codes. AddProduct, add_key and get_prod treat a customer as the high byte of a
    /// 16-bit product id, so every member must fit in 0..255 after the byte cast. get_cust_string
    /// maps a byte back to a member name. The values run from 0 to 16 with no gaps.
    /// </summary>
    public enum cust
    {
        /// <summary>
        /// These numbers are stored in the CUST columns and are built into the prod ids; for
        /// example prod value 0x0F01 carries customer 15. Renumbering a member therefore cuts it
        /// off from every prod id whose high byte still holds the old number.
        /// </summary>
        GALLATRO = 0, ASE = 1, LANRAVIA = 2, SMITHS = 3, RALSATRO = 4,
        MHEUK = 5, OBNEZA = 6, ELITE = 7, MPI = 8, RSI = 9,
        BERRY = 10, FTI = 11, VAA = 12, GALLATRO2 = 13, CALNEDEX = 14, IMS = 15, PAH=16
    };

    /// <summary>
    /// Microcontroller kinds. AddProduct stores the member name as text in the MCU column, and
    /// MCUFromString turns that text back into a member by exact name. Renaming a member changes
    /// the text kept in the table and the text written by export_configs. The product_info switches
    /// map each kind to a flash size and a family code.
    /// </summary>
    public enum mcu_type
    {
        /// <summary>
        /// Values run without gaps from 0 to 24. product_info.FlashSize and MCUFamily switch on
        /// these members, and any member without a case there gets 0 from both.
        /// </summary>
        STM32F050F6 = 0,
        STM32F105VC = 1,
        STM32F103CB = 2,
        STM32F103VE = 3,
        STM32F103VC = 4,
        STM32F103RB = 5,
        STM32F303CB = 6,
        STM32F405VG = 7,
        STM32F429BG = 8,
        STM32F042K6 = 9,
        STM32F051K6 = 10,
        STM32F767BG = 11,
        STM32L010K8 = 12,
        STM32L475RC = 13,
        STM32F071C8 = 14,
        STM32L475VC = 15,
        STM32L496VG = 16,
        STM32L433RB = 17,
        STM32H723ZE = 18,
        STM32G030C6 = 19,
        STM32F496VG = 20,
        STM32H743BI = 21,
        STM32F072C8 = 22,
        STM32F205RG = 23,
        /// <summary>
        /// MCUFromString returns this when no name matches, and product_info starts with it. Value
        /// 0 is a real member, so 0 cannot serve as an "unknown" marker.
        /// </summary>
        INVALID = 24,
    }
    /// <summary>
    /// Returns true only for the two members with values 18 and 21, and false for every other
    /// value, INVALID included.
    /// </summary>
    public static bool pgm256bit(mcu_type an_mcu)
    {
        return an_mcu == mcu_type.STM32H723ZE || an_mcu == mcu_type.STM32H743BI;
    }

    /// <summary>
    /// These byte constants are reused as prod enum members below (0x49, 0x4C, 0x52, 0x65, 0x6C,
    /// 0x6F, 0x7C). Each number is therefore written once, and the enum and any byte-level code
    /// agree. Changing a constant here also changes the matching enum member.
    /// </summary>
    public const byte gallatro_prd_MCS_AIC_BL = 0x49;
    public const byte gallatro_prd_GSM_GM_BL = 0x4C;
    public const byte gallatro_prd_MCS_6E_CFG_BL = 0x52;
    public const byte prd_IMS_PPS_BOOT = 0x65;            //101
    public const byte prd_MCS_DMF_BOOT = 0x6c;            //108
    public const byte prd_MCS_DMF_RUN_BOOT = 0x6f;            //111
    public const byte prd_IMS_VIS_BOOT = 0x7c;            //124
    /// <summary>
    /// Equals the low byte of prod member 0x200, whose high byte is customer 2.
    /// </summary>
    public const byte body_prd_ZupaCleanse = 0x00;

    /// <summary>
    /// Product ids are 16 bits wide. The high byte is the customer code and the low byte is the
    /// product number within that customer, so values below 0x100 belong to customer 0. For
    /// example, 0x0D07 splits into customer 0x0D (13) and product 0x07. AddProduct, add_key and
    /// get_prod all rely on this split.
    /// </summary>
    public enum prod : ushort
    {
        /// <summary>
        /// The members are not in numeric order, so a new id has to be checked against the whole
        /// enum, not only against its neighbours.
        /// </summary>
        CANFLASH_BL = 0x19,
        MCS32 = 0x17,
        MCS32_BL = 0x1A,
        MCS_SE = 0x1B,
        CHH06 = 0x1C,
        CHH06_BL = 0x1D,
        MCS_SE_BL = 0x1E,
        MCS_5E = 0x1F,
        MCS_5E_BL = 0x20,
        MCS_LBC = 0x21,
        MCS_LBC_BL = 0x22,
        MCS_F5 = 0x23,
        MCS_F5_BL = 0x24,
        MCS_F14 = 0x25,
        MCS_F14_BL = 0x26,
        MCS_F16 = 0x27,
        MCS_F16_BL = 0x28,
        MCS_T8_UK = 0x29,
        MCS_T8_BL = 0x2A,
        MCS_T10 = 0x2B,
        MCS_T10_BL = 0x2C,
        MCS_T12 = 0x2D,
        MCS_T12_BL = 0x2E,
        MCS_T16 = 0x2F,
        MCS_T16_BL = 0x30,
        MCS_DTS = 0x31,
        MCS_DTS_BL = 0x32,
        PDB = 0x33,
        PDB_BL = 0x34,
        MCS_TSTDGL_CAN = 0x35,
        MCS_TSTDGL_BL = 0x36,
        MCS_TSTDGL = 0x37,
        MCS_TSTDGL_RF = 0x38,
        MCS_T17 = 0x39,
        MCS_T17_BL = 0x3A,
        MCS_6E_CAN = 0x3B,
        MCS_6E_BL = 0x3C,
        MCS_6E_MCC = 0x3D,
        MCS_SSA_BL = 0x3E,
        MCS_SSA_UK_2TONE = 0x3F,
        MCS_SSA_UK_4TONE = 0x40,
        MCS_SSA_DUTCH = 0x41,
        MCS_SSA_RSA_STD = 0x42,
        MCS_SSA_CAN = 0x43,
        MCS_SSA_UK_3TONE_COVERT = 0x9D,
        MCS_H1 = 0x44,
        MCS_H1_BL = 0x45,
        MCS_GDS = 0x46,
        MCS_GDS_BL = 0x47,
        MCS_AIC = 0x48,
        /// <summary>
        /// Takes its value from the byte constant above, so it equals the 0x49 given in the
        /// trailing note.
        /// </summary>
        MCS_AIC_BL = gallatro_prd_MCS_AIC_BL, //0x49
        MCS_6E_WMP = 0x4A,
        GSM_GM = 0x4B,
        GSM_GM_BL = gallatro_prd_GSM_GM_BL, //0x4C
        MCS_6E_REL = 0x4D,
        MCS_SSA_AUSTRIA = 0x4E,
        MCS_SSA_BLAST = 0x4F,
        MCS_6E_999AR = 0x50,
        MCS_6E_CFG_100K_A0 = 0x51,
        MCS_6E_CFG_BL = gallatro_prd_MCS_6E_CFG_BL,//0x52
        MCS_6E_ADV999AR = 0x53,
        MCS_VCI_BL = 0x54,
        MCS_VCI_FRD_RNGR = 0x55,
        MCS_T16_VCI_SIM = 0x56,
        MCS_T8_RSA=0x57,
        MCS_T16_AIC_RMT = 0x58,
        IMS_RCM = 0x59,
        IMS_RCM_BOOT = 0x5A,
        IMS_VDU = 0x5B,
        IMS_VDU_BOOT = 0x5C,
        IMS_VTI = 0x5D,
        IMS_VTI_BOOT = 0x5E,
        IMS_RCM_GPS_TEST = 0x5F,
        MCS_SSA_UK_3TONE = 0x60,
        MCS_T16_GYROCAL = 0x61,
        IMS_RCM_RTW = 0x62,
        IMS_RCM_RTW_BOOT = 0x63,
        IMS_PPS = 0x64,
        IMS_PPS_PRIBOOT = prd_IMS_PPS_BOOT,// 0x65
        /// <summary>
        /// 0xED lies far from the 0x66 area around it but still has high byte 0, so it belongs to
        /// customer 0 like every other single-byte value.
        /// </summary>
        MCS_SE_EU = 0xED,
        MCS_SE_RSA = 0x66,
        MCS_6E_CFG_250K_A1 = 0x67,
        MCS_LBC_DIR = 0x68,
        MCS_LBC_24VDIM = 0x69,
        MCS_LBC_DQ = 0x6A,
        MCS_LBC_WAKE = 0xEE,
        MCS_DMF = 0x6B,
        MCS_DMF_BOOT = prd_MCS_DMF_BOOT,//0x6C
        MCS32_SEC_BL = 0x6D,
        MCS_DMF_RUN = 0x6E,
        MCS_DMF_RUN_BOOT = prd_MCS_DMF_RUN_BOOT,//0x6F
        MCS_LBC_CAN = 0x70,
        MCS_LBC_CAN_BOOT = 0x71,
        MCS_LBC_CAN_PGT_BOX_DSH1 = 0x72,
        IMS_VDU_BOOT_SEC = 0x74,
        IMS_RCM_TS = 0x76,
        IMS_VDU_TS = 0x77,
        MCS16_Boot = 0x78,
        MCS16 = 0x79,
        MCS16_Sec_Boot = 0x7A,
        IMS_PPS_SECBOOT = 0x7B,
        IMS_VIS_BOOT = prd_IMS_VIS_BOOT,// 0x7C
        IMS_VIS = 0x7D,
        IMS_RCM_RF_UG_GW = 0x7E,
        IMS_VDU_MobileTS = 0x7F,
        IMS_RCM_PPSTS = 0x80,
        MCS_DMF_IND_INH = 0x81,
        MCS_SSA_SLAVE = 0x82,
        IMS_RTLS_PPS2_BOOT = 0x83,
        IMS_RTLS_PPS2_RP = 0x84,
        IMS_RTD_BOOT = 0x85,
        IMS_RTD = 0x86,
        MCS_6E_QUATTRO = 0x87,
        MCS32_AS_SLAVE32 = 0x88,
        MCSSLAVE_PRIBOOT = 0x89,
        MCSSLAVE_SECBOOT = 0x90,
        MCSSLAVE_32 = 0x91,
        MCSBR_PRIBOOT = 0x92,
        MCSBR_SECBOOT = 0x93,
        MCSBR_REPEAT = 0x94,
        MCSBR_ELBC = 0x95,
        MCSDGL_PRIBOOT = 0x96,
        MCSDGL_SECBOOT = 0x97,
        MCSDGL_APP = 0x98,
        MCS_SSA_UK_2TONE_IAH = 0x99,
        IMS_VDU_RTLS = 0x9A,
        IMS_RTD_CRANE = 0x9B,
        MCS_LBC_250K = 0x9C,
        IMS_PPS2_BOOT = 0x9D,
        IMS_PPS2_P = 0x9E,
        IMS_RTLS_BOOT = 0x9F,
        IMS_RTLS_PPS2_R = 0xA0,
        IMS_RTLS_R = 0xA1,
        MCS_G17_APP = 0xA2,
        MCS_G17_PRIBOOT = 0xA3,
        MCS_G17_SECBOOT = 0xA4,
        IMS_RCM_SYNC = 0xA6,
        IMS_RCM_SYNC_BOOT = 0xA7,
        IMS_LDV = 0xA8,
        IMS_LDV_BOOT = 0xA9,
        IMS_RCM_UDR = 0xAA,
        IMS_RCM_UDR_BOOT = 0xAB,
        IMS_RCM_UDR_TS = 0xDB,
        MCS_LBC_CANIO = 0xAC,
        MCS_5E_CANIO = 0xAF,
        MCS_6E_CANIO = 0xB0,
        MCS_LBC_FRD_TRNST16 = 0xB1,
        MCS_5E_CANIO_SECBOOT = 0xB2,
        MCS_6E_CANIO_SECBOOT = 0xB3,
        MCS_LBC_CANIO_SECBOOT = 0xB4,
        MCS_SSA_FR = 0xB5,
        MCS_P16_APP = 0xB6,
        MCS_P16_PRIBOOT = 0xB7,
        MCS_P16_SECBOOT = 0xB8,
        MCS_8_APP = 0xB9,
        MCS_8_PRIBOOT = 0xBA,
        MCS_8_SECBOOT = 0xBB,
        MCS_SSA_UK_3TONE_IAH = 0xBC,
        MCS_SSA_UK_4TONE_IAH = 0xBD,
        CRANE_CTRL = 0xBE,
        CRANE_CTRL_BOOT = 0xBF,
        MCS_SSA_DE = 0xC0,
        MCS_SSA_IT = 0xC1,
        MCS_SSA_BE = 0xC2,
        MCS_SSA_TONEDEMO = 0xC3,
        MCS_SE_ZA = 0xCA,
        MCSBR_MDT_PRIBOOT = 0xCB,
        MCSBR_MDT_SECBOOT = 0xCC,
        MCSBR_MDT_APP = 0xCD,
        MCS_SSA_NL = 0xCE,
        MCS_SSA_UK_W_Y_STDBY = 0xCF,
        MCS_P12 = 0xD0,
        MCS_P12_PRIBOOT = 0xD1,
        MCS_P12_SECBOOT = 0xD2,
        IMS_VIS2_BOOT = 0xD3,
        IMS_VIS2 = 0xD4,
        IMS_CDM_PRIBOOT = 0xD5,
        IMS_CDM_SECBOOT = 0xD6,
        IMS_CDM_APP = 0xD7,
        IMSBR_RADAR = 0xD8,
        MCSBR_TELECAN100 = 0xD9,
        MCS_SSA_BOT_WYP = 0xDA,
        MCS_T16_TEST = 0xDC,
        MCS_F5_LSA = 0xDD,
        MCSBR_TELE232 = 0xDE,
        MCS_T8_LSA = 0xDF,
        MCS_DMF_DIM_FL = 0xE0,
        MCS_DMF_PMW_DIM1 = 0xE1,
        MCS_DMF_PMW_DIM2 = 0xE2,
        MCS_DMF_PMW_MAN_DIM1 = 0xE3,
        MCS_6E_CAN_10V7 = 0xE4,
        MCS_LBC_CANIO_SPEC1 = 0xE5,
        MCSBR_TELECAN125 = 0xE6,
        MCS_6E_CAN_20V0 = 0xE7,
        MCSBR_TELECANUSB_APP = 0xE8,
        MCSBR_USB_CAN_APP = 0xE9,
        MCS_T8_EU = 0xEA,
        MCS_T6_PRIBOOT = 0xEB,
        MCS_T6_APP = 0xEC,

        /// <summary>
        /// From here on the values exceed 0xFF. For example, 0xd01 gives customer 0x0D with product
        /// 0x01, and 0xd33 gives customer 0x0D with product 0x33. Under customer 0x0D the product
        /// bytes reach 0xB9.
        /// </summary>
        MCS_MATRIX_APP = 0xd01,
        MCS_MATRIX_26_PRIBOOT = 0xd02,
        MCS_MATRIX_SECBOOT = 0xd03,
        MCS_MATRIX_FIX_APP = 0xd33,

        MCS_DDSA200_APP = 0xd04,
        MCS_DDSA200_PRIBOOT = 0xd05,
        MCS_DDSA200_SECBOOT = 0xd06,

        MCS_G4_APP = 0xd07,
        MCS_G4_PRIBOOT = 0xd08,
        MCS_G4_SECBOOT = 0xd09,

        MCS_LBC20_APP = 0xd0a,
        MCS_LBC20_PRIBOOT = 0xd0b,
        MCS_LBC20_SECBOOT = 0xd0c,

        MCS_H16_APP = 0xd0d,
        MCS_H16_PRIBOOT = 0xd0e,
        MCS_H16_SECBOOT = 0xd0f,

        /// <summary>
        /// 0xd81 and 0xd82 lie outside the 0xd0d–0xd0f block of the related entries. Numbering in
        /// the 0xDxx range is not grouped by family, so a new id needs checking against the whole
        /// range.
        /// </summary>
        MCS_H16SLAVE_APP = 0xd81,
        MCS_H16SLAVE_SECBOOT = 0xd82,

        MCS_DSA60_APP = 0xd10,
        MCS_DSA60_PRIBOOT = 0xd11,
        MCS_DSA60_SECBOOT = 0xd12,
        MCS_LSA_APP = 0xd13,
        MCS_LSA_PRIBOOT = 0xd14,
        MCS_LSA_SECBOOT = 0xd15,

        MCS_ARC_APP = 0xd16,
        MCS_ARC_PRIBOOT = 0xd17,
        MCS_ARC_SECBOOT = 0xd18,
        MCS_TSC_APP = 0xd19,
        MCS_TSC_PRIBOOT_767 = 0xd1a,
        /// <summary>
        /// 0xda2 is product 0xA2 under customer 0x0D. The constructor registers both primary
        /// bootloader ids in this group as hosts of the same secondary bootloader.
        /// </summary>
        MCS_TSC_PRIBOOT_777 = 0xda2,
        MCS_TSC_SECBOOT = 0xd1b,

        MCS_GDU_APP = 0xdb3,
        MCS_GDU_PRIBOOT = 0xdb4,
        MCS_GDU_SECBOOT = 0xdb5,

        MCS_S4_APP = 0xd1c,
        MCS_S4_PRIBOOT = 0xd1d,
        MCS_S4_SECBOOT = 0xd1e,

        MCS_VOC_APP = 0xd1f,
        MCS_VOC_PRIBOOT = 0xd20,
        MCS_VOC_SECBOOT = 0xd21,

        MCS_CIM_APP = 0xd22,
        MCS_CIM_PRIBOOT = 0xd23,
        MCS_CIM_SECBOOT = 0xd24,

        IMS_TVDU_APP = 0xd27,
        IMS_TVDU_PRIBOOT = 0xd25,
        IMS_TVDU_SECBOOT = 0xd26,

        IMS_TSCT_APP = 0xd2a,
        IMS_TSCT_PRIBOOT = 0xd28,
        IMS_TSCT_SECBOOT = 0xd29,

        MCS_DSA60_APP_UK2 = 0xd2b,
        MCS_DSA60_APP_UK3 = 0xd2c,
        MCS_DSA60_APP_UK4 = 0xd2d,

        IMS_CRP_PRIBOOT = 0xd2e,
        IMS_CRP_SECBOOT = 0xd2f,
        IMS_CRP_APP = 0xd30,
        MCS_DSA60_APP_METROPOS = 0xd31,
        MCS_DSA60_APP_METRONEG = 0xd32,

        FAL_T6_PRIBOOT = 0xd34,
        FAL_T6_APP = 0xd35,
        
        IMS_CCU_PRIBOOT = 0xd36,
        IMS_CCU_SECBOOT = 0xd37,
        IMS_CCU_APP = 0xd38,
        MCS_DSA60_APP_PA = 0xd39,
        MCS_DSA60_APP_PA2 = 0xdb6,
        MCS_DSA60_APP_GTV1 = 0xd88,
        IMS_URD_PRIBOOT = 0xd3a,
        IMS_URD_APP = 0xd3b,
        IMS_PBS_PRIBOOT = 0xd3c,
        IMS_PBS_APP = 0xd3d,
        MCS_DDSA200_APP_CAN = 0xd3e,
        MCS_DDSA200_APP_UK = 0xd3f,

        MCS_DDSA200_APP_ZA = 0xd40,
        IMS_RCM_UDR_RTLS = 0xd41,
        IMS_RCM_UDR_RTLS_BOOT = 0xd42,
        IMS_GSM = 0xd43,
        IMS_GSM_PRIBOOT = 0xd44,
        IMS_GSM_SECBOOT = 0xd45,
        MCS_DSA80_PRIBOOT = 0xd46,
        MCS_DSA80_SECBOOT = 0xd47,
        MCS_DSA80_APP_AU = 0xd48,
        MCS_DSA80_APP_UK2 = 0xd49,
        MCS_DSA80_APP_UK3 = 0xd4a,
        MCS_DSA80_APP_UK4 = 0xd4b,
        MCS_DSA80_APP_METROPOS = 0xd4c,
        MCS_DSA80_APP_METRONEG = 0xd4d,
        MCS_DSA80_APP_CAN = 0xd4e,
        MCS_DSA80_APP_DE = 0xd4f,
        MCS_DSA80_APP_MPIR = 0xd57,
        IMS_VAM_APP = 0xd50,
        IMS_VAM_PRIBOOT = 0xd51,
        IMS_VUBB_APP = 0xd52,
        IMS_VUBB_PRIBOOT = 0xd53,
        IMS_LDU_APP = 0xd54,
        IMS_LDU_PRIBOOT = 0xd55,
        IMS_LDU_SECBOOT = 0xd56,
        MCS_MBC_APP = 0xd58,
        MCS_MBC_PRIBOOT = 0xd59,
        MCS_MBC_SECBOOT = 0xd5a,

        MCS_LPF8_PRIBOOT = 0xd5b,
        MCS_LPF8_PCB481_PRIBOOT = 0xd96,

        MCS_LPF8_APP0 = 0xd5c,
        MCS_LPF8_APP1 = 0xd5d,
        MCS_LPF8_APP2 = 0xd5e,
        MCS_LPF8_APP3 = 0xd5f,
        MCS_LPF8_APP4 = 0xd60,
        MCS_LPF8_APP5 = 0xd61,
        MCS_LPF8_APP6 = 0xd62,
        MCS_LPF8_APP7 = 0xd63,
        MCS_LPF8_APP8 = 0xd64,
        MCS_LPF8_APP9 = 0xd65,
        MCS_LPF10_PRIBOOT = 0xd66,
        MCS_LPF10_APP0 = 0xd67,
        MCS_LPF10_APP1 = 0xd68,
        MCS_LPF10_APP2 = 0xd69,
        MCS_LPF10_APP3 = 0xd6a,
        MCS_LPF10_APP4 = 0xd6b,
        MCS_LPF10_PCB481_PRIBOOT = 0xd97,
        MCS_LPF10_PCB481_APP0 = 0xd98,
        MCS_LPF10_PCB481_APP1 = 0xd99,
        MCS_LPF10_PCB481_APP2 = 0xd9a,
        MCS_LPF10_PCB481_APP3 = 0xd9b,
        MCS_LPF10_PCB481_APP4 = 0xd9c,
        MCS_LPF10_SECBOOT = 0xd6c,
        MCS_LPF12_APP = 0xd6d,
        MCS_LPF12_PRIBOOT = 0xd6e,
        MCS_LPF12_SECBOOT = 0xd6f,
        MCS_DDSA200_APP_AU1 = 0xd70,
        MCS_DDSA200_APP_DE1 = 0xd71,
        IMS_RCM_UDR_PPSTS = 0xd72,
        IMS_LDU_AP_APP = 0xd73,
        MCS_DDSA200_APP_EE1 = 0xd74,
        MCS_DDSA200_APP_UK2 = 0xd75,
        MCS_DSA100_APP = 0xd76,
        MCS_DSA100_PRIBOOT = 0xd77,
        MCS_DSA100_SECBOOT = 0xd78,
        MCS_NX_080_APP = 0xd79,
        MCS_NX_080_PRIBOOT = 0xd7a,
        MCS_NX_080_LF_PRIBOOT = 0xd8c,
        MCS_NX_440_APP = 0xd7b,
        MCS_NX_440_PRIBOOT = 0xd7c,
        MCS_NX_S100_APP = 0xd7d,
        MCS_NX_16_S100_PRIBOOT = 0xd7e,
        MCS_NX_S100_SECBOOT = 0xd7f,
        MCS_NX_8_S100_PRIBOOT = 0xd83,
        MCS_NX_24_S100_PRIBOOT = 0xd84,
        MCS_NX_32_S100_PRIBOOT = 0xd85,
        MCS_NX_64_S100_PRIBOOT = 0xd86,
        MCS_U28_PRIBOOT = 0xd9e,
        MCS_U28_APP = 0xd9f,
        MCS_C7_PRIBOOT = 0xda0,
        MCS_C7_APP = 0xda1,
        MCS_H25_PRIBOOT = 0xda3,
        MCS_H25_APP = 0xda4,
        MCS_H25_PRIBOOT_PCB509=0xdb7,
        MCS_NX_S200_APP = 0xda5,
        MCS_NX_8_S200_PRIBOOT = 0xda6,
        MCS_NX_16_S200_PRIBOOT = 0xda7,
        MCS_NX_24_S200_PRIBOOT = 0xda8,
        MCS_NX_32_S200_PRIBOOT = 0xda9,
        MCS_NX_64_S200_PRIBOOT = 0xdaa,
        MCS_NX_S200_SECBOOT = 0xdab,
        MCS_NX_NS_APP = 0xdac,
        MCS_NX_8_NS_PRIBOOT = 0xdad,
        MCS_NX_16_NS_PRIBOOT = 0xdae,
        MCS_NX_24_NS_PRIBOOT = 0xdaf,
        MCS_NX_32_NS_PRIBOOT = 0xdb0,
        MCS_NX_64_NS_PRIBOOT = 0xdb1,
        MCS_NX_NS_SECBOOT = 0xdb2,
        MCS_NXE_APP = 0xdb8,
        MCS_NXE_12_PRIBOOT = 0xdb9,

        MCS_DSA_APP_ZA_LOUDCRUISER = 0xd80,
        MCS_DDSA_APP_UK3 = 0xd87,
        MCS_E6_PRIBOOT = 0xd89,
        MCS_E6_APP = 0xd8a,
        MCS_MATRIX_48_PRIBOOT = 0xd8b,

        MCS_B5_PRIBOOT = 0xd8d,
        MCS_B5_APP0 = 0xd8e,
        MCS_B5_APP1 = 0xd8f,
        MCS_B5_APP2 = 0xd90,
        MCS_B5_APP3 = 0xd91,
        MCS_B5_APP4 = 0xd92,
        MCS_B5_APP5 = 0xd93,
        MCS_B5_APP6 = 0xd94,
        MCS_B5_APP7 = 0xd95,

        /// <summary>
        /// Customer 0x0E (14), with product bytes 0x00 and 0x01.
        /// </summary>
        CALNEDEX_DAS_APP = 0xe00,
        CALNEDEX_DAS_PRIBOOT = 0xe01,
        
        /// <summary>
        /// Customer 0x02 with product 0x00. The low byte equals the byte constant declared just
        /// above the enum.
        /// </summary>
        ZupaCleanse = 0x200,

        /// <summary>
        /// These ids keep customer 0x02 and use product bytes 0x10 to 0x17.
        /// </summary>
        BDY_TSC_PRIBOOT = 0x210,
        BDY_TSC_SECBOOT = 0x211,
        BDY_TSC_CLEANSE = 0x212,
        BDY_ZEST = 0x213,
        BDY_TSCEXP_PRIBOOT = 0x214,
        BDY_TSCEXP_SECBOOT = 0x215,
        BDY_TSCEXP_CLEANSE = 0x216,
        BDY_TSCEXP_ZEST = 0x217,

        /// <summary>
        /// Customer 0x05. The low bytes in this block match the byte constants declared after
        /// MCUFromString; for example, 0x0531 pairs with the constant 0x31.
        /// </summary>
        NORVENOR200 = 0x0500,
        NORVENOR100 = 0x0501,
        TCU100 = 0x0502,
        NORVENOR400 = 0x0503,
        NORVENOR400c00 = 0x0504,
        NORVENOR200RTC = 0x0505,
        NORVENOR200c01 = 0x0506,
        NORVENOR200c02 = 0x0507,
        NORVENOR200BL = 0x0508,
        NORVENOR400BL = 0x0510,
        NORVENOR400c01 = 0x0511,
        NORVENOR400c02 = 0x0512,
        NORVENOR400c03 = 0x0513,
        NORVENOR400c04 = 0x0514,
        NORVENOR400c05 = 0x0515,
        NORVENOR400c06 = 0x0516,
        NORVENOR_EG_BL = 0x0520,
        NORVENOR_EG = 0x0521,
        GAS1_BL = 0x0522,
        GAS1 = 0x0523,
        TCU101_BL = 0x0530,
        TCU101 = 0x0531,

        /// <summary>
        /// Still customer 0x05. The low bytes 0x55, 0x56, 0x58 and 0x59 match the byte constants
        /// with those numbers declared after MCUFromString.
        /// </summary>
        PHC_LAC = 0x0555,
        PHC_LAC_BOOT = 0x0556,
        PHC_LAC_WALKAWAY = 0x0575,
        ETAP = 0x0558,
        ETAP_BOOT = 0x0559,
        ETAP_VALVE = 0x055a,
        ETAP_VALVE_BOOT = 0x055b,
        ETAP_VALVE_ETAP_PGM = 0x055c,

        EG2_PRIBOOT = 0x0560,
        EG2_SECBOOT = 0x0561,
        EG2_APP = 0x0562,
        ETAP2_PRIBOOT = 0x0563,
        ETAP2_SECBOOT = 0x0564,
        ETAP2_APP = 0x0565,
        NX_1_2_PRIBOOT = 0x0568,
        NX_1_2_SECBOOT = 0x0569,
        NX_1_2_APP = 0x056a,
        WEX300_CTRL_PRIBOOT = 0x056b,
        WEX300_CTRL_SECBOOT = 0x0571,
        WEX300_CTRL_APP = 0x056c,
        WEX300_REL_PRIBOOT = 0x056d,
        WEX300_REL_APP = 0x056e,
        WEX300_MTR_PRIBOOT = 0x056f,
        WEX300_MTR_APP = 0x0570,

        /// <summary>
        /// Customer 0x08, with product bytes 0x00 and 0x01.
        /// </summary>
        ISS = 0x0800,
        ISS_BOOT = 0x0801,

        /// <summary>
        /// Customer 0x0C, with product bytes 0x00 and 0x01.
        /// </summary>
        KLEERCONTROL_APP = 0x0C00,
        KLEERCONTROL_BOOT = 0x0C01,

        /// <summary>
        /// Customer 0x0F, with product bytes from 0x01 to 0x1A.
        /// </summary>
        IMS_PPS3_PRWG_PRIBOOT  = 0x0F01,
        IMS_PPS3_SECBOOT = 0x0F02,
        IMS_PPS3_PRWG_APP  = 0x0F03,
        IMS_GDU_SPEED_APP  = 0x0F04,
        IMS_GDU_SPEED_PRIBOOT  = 0x0F05,
        IMS_GDU_SPEED_SECBOOT  = 0x0F06,
        IMS_GDU_APP  = 0x0F07,
        IMS_GDU_PRIBOOT  = 0x0F08,
        IMS_GDU_SECBOOT  = 0x0F09,
        IMS_RCM2_APP  = 0x0F0A,
        IMS_RCM2_PRIBOOT  = 0x0F0B,
        IMS_RCM2_SECBOOT  = 0x0F0C,
        IMS_PPS3_PRWL_PRIBOOT  = 0x0F0D,
        IMS_PPS3_PRWL_SECBOOT  = 0x0F0E,
        IMS_PPS3_PRWL_APP  = 0x0F0F,
        IMS_LDU2_APP  = 0x0F10,
        IMS_LDU2_PRIBOOT  = 0x0F11,
        IMS_LDU2_SECBOOT  = 0x0F12,
        IMS_LDU2_AP_APP  = 0x0F13,
        IMS_UPPS_APP  = 0x0F14,
        IMS_UPPS_PRIBOOT  = 0x0F15,
        IMS_UPPS_SECBOOT  = 0x0F16,
        IMS_GDUTEST_APP = 0x0F17,
        IMS_RTD2_APP = 0x0F18,
        IMS_RTD2_PRIBOOT = 0x0F19,
        IMS_RTD2_SECBOOT = 0x0F1A,

        /// <summary>
        /// Customer 0x10 (16), the highest value defined in cust, with product bytes 0x00 to 0x02.
        /// </summary>
        PAH_GDU_APP = 0x1000,
        PAH_GDU_PRIBOOT_00454 = 0x1001,
        PAH_GDU_SECBOOT = 0x1002,
        /// <summary>
        /// Marks "no host". The constructor passes it as the host of every primary bootloader, and
        /// AddProduct stores it as HOSTCUST 0xFF and HOSTPROD 0xFF. No INFO row has that pair, so
        /// when isValidBoot reaches a primary bootloader's host it finds nothing and returns false.
        /// </summary>
        NONE = 0xFFFF
    };
    /// <summary>
    /// returns the mcu type from a string
    /// </summary>
    /// <param name="Value"></param>
    /// <returns></returns>
    public static mcu_type MCUFromString(string Value)
    {
        // Scans every member and compares names. The text comes from the MCU column that
        // AddProduct wrote with ToString, so this undoes that step.
        foreach (mcu_type mcu in Enum.GetValues(typeof(mcu_type)))
        {
            // Ordinal, case-sensitive equality. A value that differs only in case, or has spaces
            // around it, does not match, and neither does null; all of these fall through to
            // INVALID.
            if (mcu.ToString() == Value)
            {
                return mcu;
            }
        }
        // Reached when no member name equals the input.
        return mcu_type.INVALID;
    }

    /// <summary>
    /// Product bytes for customer 5 where only the low byte is handled. They mirror the low bytes
    /// of prod members 0x0500 to 0x0531; for example, 0x10 matches 0x0510.
    /// </summary>
    public const byte prd_PAE_NORVENOR200 = 0x00;            //NORVENOR_200             //00
    public const byte prd_PAE_NORVENOR100 = 0x01;            //NORVENOR_100
    public const byte prd_PAE_TCU100 = 0x02;            //TCU_100
    public const byte prd_PAE_NORVENOR400 = 0x03;            //NORVENOR_EU              //03
    public const byte prd_PAE_NORVENOR400c00 = 0x04;         //NORVENOR_RTC
    public const byte prd_PAE_NORVENOR200RTC = 0x05;         //NORVENOR_RTC             //05
    public const byte prd_PAE_NORVENOR200c01 = 0x06;         //NORVENOR_SA
    public const byte prd_PAE_NORVENOR200c02 = 0x07;         //NORVENOR_RSA
    public const byte prd_PAE_NORVENOR200BL = 0x08;          //NORVENOR_Boot            //08
    /// <summary>
    /// Fill the unused numbers 0x09 to 0x0F so that every byte in the range has a name.
    /// </summary>
    public const byte prd_PAE_9 = 0x09;
    public const byte prd_PAE_A = 0x0A;
    public const byte prd_PAE_B = 0x0B;
    public const byte prd_PAE_C = 0x0C;
    public const byte prd_PAE_D = 0x0D;
    public const byte prd_PAE_E = 0x0E;
    public const byte prd_PAE_F = 0x0F;
    public const byte prd_PAE_NORVENOR400BL = 0x10;          //16                //10
    public const byte prd_PAE_NORVENOR400c01 = 0x11;         //NORVENOR_IND_INH       //11
    public const byte prd_PAE_NORVENOR400c02 = 0x12;         //NORVENOR_UK              //12
    public const byte prd_PAE_NORVENOR400c03 = 0x13;         //NORVENOR_UCH             //13
    public const byte prd_PAE_NORVENOR400c04 = 0x14;         //NORVENOR_UKQ             //14
    public const byte prd_PAE_NORVENOR400c05 = 0x15;         //NORVENOR_QATAR             //15
    public const byte prd_PAE_NORVENOR400c06 = 0x16;         //NORVENOR_SA              //16
    public const byte prd_PAE_17 = 0x17;
    public const byte prd_PAE_18 = 0x18;
    public const byte prd_PAE_19 = 0x19;
    public const byte prd_PAE_1A = 0x1A;
    public const byte prd_PAE_1B = 0x1B;
    public const byte prd_PAE_1C = 0x1C;
    public const byte prd_PAE_1D = 0x1D;
    public const byte prd_PAE_1E = 0x1E;
    public const byte prd_PAE_1F = 0x1F;
    /// <summary>
    /// 0x20 to 0x23 match the low bytes of prod members 0x0520 to 0x0523.
    /// </summary>
    public const byte prd_PAE_NORVENOR_EG_BL = 0x20;
    public const byte prd_PAE_NORVENOR_EG = 0x21;            //See EG_BL
    public const byte prd_PAE_GAS1_BL = 0x22;
    public const byte prd_PAE_GAS1 = 0x23;              //See GAS1_BL
    public const byte prd_PAE_24 = 0x24;
    public const byte prd_PAE_25 = 0x25;
    public const byte prd_PAE_26 = 0x26;
    public const byte prd_PAE_27 = 0x27;
    public const byte prd_PAE_28 = 0x28;
    public const byte prd_PAE_29 = 0x29;
    public const byte prd_PAE_2A = 0x2A;
    public const byte prd_PAE_2B = 0x2B;
    public const byte prd_PAE_2C = 0x2C;
    public const byte prd_PAE_2D = 0x2D;
    public const byte prd_PAE_2E = 0x2E;
    public const byte prd_PAE_2F = 0x2F;
    /// <summary>
    /// 0x30 and 0x31 match the low bytes of prod members 0x0530 and 0x0531.
    /// </summary>
    public const byte prd_PAE_TCU101_BL = 0x30;         //48                //30
    public const byte prd_PAE_TCU101 = 0x31;            //TCU_101
    public const byte prd_MHEUK_PHC_LAC = 0x55;            //PHC Lac
    public const byte prd_MHEUK_PHC_LAC_BOOT = 0x56;       //PHC Lac Bootloader
    /// <summary>
    /// 0x57 has no partner in the 0x05xx prod block, where 0x0557 is not defined.
    /// </summary>
    public const byte prd_PAE_NORVENOR100_6CH = 0x57;           //NORVENOR100 6CHANNEL UK
    public const byte prd_MHEUK_ETAP = 0x58;           //ETAP
    public const byte prd_MHEUK_ETAP_BOOT = 0x59;       //ETAP Bootloader

    /// <summary>
    /// Product numbers for another customer, starting at 0x01. They overlap numerically with the
    /// block above, so only the customer byte tells the two apart.
    /// </summary>
    public const byte prd_elite_dp062 = 0x01;
    public const byte prd_elite_dp062_flap = 0x02;
    public const byte prd_elite_03 = 0x03;
    public const byte prd_elite_04 = 0x04;
    public const byte prd_elite_05 = 0x05;
    public const byte prd_elite_06 = 0x06;
    public const byte prd_elite_07 = 0x07;
    public const byte prd_elite_08 = 0x08;
    public const byte prd_elite_09 = 0x09;
    public const byte prd_elite_0A = 0x0A;
    public const byte prd_elite_0B = 0x0B;
    public const byte prd_elite_0C = 0x0C;
    public const byte prd_elite_0D = 0x0D;
    public const byte prd_elite_0E = 0x0E;
    public const byte prd_elite_0F = 0x0F;
    /// <summary>
    /// The bootloader number here is 0x10, placed after the 0x03 to 0x0F fillers instead of next to
    /// its application.
    /// </summary>
    public const byte prd_elite_dp062_boot = 0x10;

    /// <summary>
    /// Numbering restarts at 0x00 for each customer, with the application first and its bootloader
    /// next. Equal bytes in different blocks refer to different products, so these constants mean
    /// something only together with a customer code.
    /// </summary>
    public const byte prd_RSI_CSWS = 0x00;
    public const byte prd_RSI_CSWS_BL = 0x01;

    public const byte prd_BERRY_Cable_Alarm = 0x00;
    public const byte prd_BERRY_Cable_Alarm_BL = 0x01;

    public const byte prd_BERRY_Gantry_Warning = 0x02;
    public const byte prd_BERRY_Gantry_Warning_BL = 0x03;

    public const byte prd_FTI_EE_Uploader = 0x00;
    public const byte prd_FTI_EE_Uploader_BL = 0x01;

  
    /////////////SYSINFO DEFINITION
    public const byte s3_search = 0x00;   //00 moved
    /// <summary>
    /// Offsets in these tables count from the start of a sysinfo block, which the parsers receive
    /// as Offset. The layout version sits at 0x08 in the s3, s5, s6, s7, b1 and bib tables alike,
    /// so a parser can read it with any of those constants before picking a layout.
    /// </summary>
    public const byte s3_sys_ver = 0x08;   //08 sysinfo structure number
    /// <summary>
    /// In layouts 3 to 7 the application customer and product bytes sit at 0x09 and 0x0A, the pair
    /// that get_id_from_sysinfo returns and get_prod takes.
    /// </summary>
    public const byte s3_app_client_code = 0x09;   //09 unique number for the customer
    public const byte s3_app_product_code = 0x0A;   //0A unique number for this product
    public const byte s3_boot_client_code = 0x0B;   //0B unique number for the client
    public const byte s3_boot_product_code = 0x0C;   //0C unique number for the product for fl2/fl3 loading
    public const byte s3_ver_major = 0x0D;   //0D major version
    public const byte s3_ver_minor = 0x0E;   //0E minor version
    public const byte s3_nvm_pages = 0x0F;   //0F pages taken up by nvm data
    public const byte s3_nvm_copies = 0x10;   //10 copies of nvm data
    /// <summary>
    /// The time takes 8 characters, 0x11 to 0x18; the parsers read it with get_sysinfo_string and
    /// length 8.
    /// </summary>
    public const byte s3_time = 0x11; //09:57:50 string format of current time
    /// <summary>
    /// The date takes 11 characters, 0x19 to 0x23. datename expects them as a three-letter month, a
    /// space, a two-character day, a space and a four-digit year.
    /// </summary>
    public const byte s3_date = 0x19; //Sat Mar  3 2015  string format of current date
    public const byte s3_end = 0x34;

        #region SYSINFO V5.0

    public const byte s5_search = 0x00;   //00 moved
    /// <summary>
    /// Layout 5 keeps the layout 3 positions up to the date and adds one flags byte.
    /// </summary>
    public const byte s5_sys_ver = 0x08;   //08 sysinfo structure number
    public const byte s5_app_client_code = 0x09;   //09 unique number for the customer
    public const byte s5_app_product_code = 0x0A;   //0A unique number for this product
    public const byte s5_boot_client_code = 0x0B;   //0B unique number for the client
    public const byte s5_boot_product_code = 0x0C;   //0C unique number for the product for fl2/fl3 loading
    public const byte s5_ver_major = 0x0D;   //0D major version
    public const byte s5_ver_minor = 0x0E;   //0E minor version
    public const byte s5_nvm_pages = 0x0F;   //0F pages taken up by nvm data
    public const byte s5_nvm_copies = 0x10;   //10 copies of nvm data
    public const byte s5_time = 0x11; //09:57:50 string format of current time
    public const byte s5_date = 0x19; //Sat Mar  3 2015  string format of current date
    /// <summary>
    /// Flags sit at 0x24, the first byte after the 11-character date (0x19 + 11 = 0x24).
    /// bi_from_sysinfo tests bit 0 and bit 1 of this byte.
    /// </summary>
    public const byte s5_flags = 0x24;
    public const byte s5_end = 0x35;

        #endregion 
        #region SYSINFO V6.0

    public const byte s6_search = 0x00;   //00 moved
    /// <summary>
    /// Layout 6 drops the two nvm bytes that layouts 3 and 5 keep at 0x0F and 0x10, so every later
    /// field moves back two bytes.
    /// </summary>
    public const byte s6_sys_ver = 0x08;   //08 sysinfo structure number
    public const byte s6_app_client_code = 0x09;   //09 unique number for the customer
    public const byte s6_app_product_code = 0x0A;   //0A unique number for this product
    public const byte s6_boot_client_code = 0x0B;   //0B unique number for the client
    public const byte s6_boot_product_code = 0x0C;   //0C unique number for the product for fl2/fl3 loading
    public const byte s6_ver_major = 0x0D;   //0D major version
    public const byte s6_ver_minor = 0x0E;   //0E minor version
    /// <summary>
    /// The time moves to 0x0F–0x16 and the date to 0x17–0x21, so the flags follow at 0x22 (0x17 +
    /// 11).
    /// </summary>
    public const byte s6_time = 0x0F; //09:57:50 string format of current time
    public const byte s6_date = 0x17; //Sat Mar  3 2015  string format of current date
    public const byte s6_flags = 0x22;
    public const byte s6_end = 0x33;

        #endregion
        #region SYSINFO V7.0

    public const byte s7_search = 0x00;   //00 moved
    /// <summary>
    /// Layout 7 keeps the layout 6 positions up to the flags and adds two 4-byte addresses after
    /// them.
    /// </summary>
    public const byte s7_sys_ver = 0x08;   //08 sysinfo structure number
    public const byte s7_app_client_code = 0x09;   //09 unique number for the customer
    public const byte s7_app_product_code = 0x0A;   //0A unique number for this product
    public const byte s7_boot_client_code = 0x0B;   //0B unique number for the client
    public const byte s7_boot_product_code = 0x0C;   //0C unique number for the product for fl2/fl3 loading
    public const byte s7_ver_major = 0x0D;   //0D major version
    public const byte s7_ver_minor = 0x0E;   //0E minor version
    public const byte s7_time = 0x0F; //09:57:50 string format of current time
    public const byte s7_date = 0x17; //Sat Mar  3 2015  string format of current date
    public const byte s7_flags = 0x22;
    /// <summary>
    /// The start address takes 0x23 to 0x26 and the end address 0x27 to 0x2A. Byte _0 is the least
    /// significant, which is how bi_from_sysinfo assembles the end value.
    /// </summary>
    public const byte s7_app_start_0 = 0x23; 
    public const byte s7_app_start_1 = 0x24; 
    public const byte s7_app_start_2 = 0x25; 
    public const byte s7_app_start_3 = 0x26; 
    public const byte s7_app_end_0 = 0x27; 
    public const byte s7_app_end_1 = 0x28; 
    public const byte s7_app_end_2 = 0x29; 
    public const byte s7_app_end_3 = 0x2A; 
    public const byte s7_crc = 0x2B; 
    public const byte s7_end = 0x3C;

    #endregion 

    /// <summary>
    /// sec_bi_from_sysinfo reads this layout when the version byte is 1. There are no separate boot
    /// codes, so the version bytes move to 0x0B/0x0C, the time to 0x0D–0x14, the date to 0x15–0x1F
    /// and the flags to 0x20.
    /// </summary>
    public const byte b1_search = 0x00;   //00 moved
    public const byte b1_sys_ver = 0x08;   //08 sysinfo structure number
    public const byte b1_client_code = 0x09;   //09 unique number for the customer in the applictation area
    public const byte b1_product_code = 0x0A;   //0A unique number for this product in the application area
    public const byte b1_ver_major = 0x0B;   //0B major version in the application area
    public const byte b1_ver_minor = 0x0C;   //0C minor version in the application area
    public const byte b1_time = 0x0D; //09:57:50 string format of current time when application was built
    public const byte b1_date = 0x15; //Sat Mar  3 2015  string format of current date when application was built 
    /// <summary>
    /// Flags follow the date directly: 0x15 + 11 = 0x20.
    /// </summary>
    public const byte b1_flags = 0x20;

    /// <summary>
    /// A 128-byte header block at 0x00–0x7F. Its version byte shares position 0x08 with the other
    /// layouts, so the same read tells the parsers which table applies.
    /// </summary>
    public const byte bib_search = 0x00;   //00 moved
    public const byte bib_sys_ver = 0x08;   //08 sysinfo structure number
    public const byte bib_gallatro_client_code = 0x09;   //09 customer/client number from GALLATRO point of view
    public const byte bib_gallatro_product_code = 0x0A;   //0A product number from GALLATRO POV
    public const byte bib_hardware_version_major = 0x0B; //0B hardware version major
    public const byte bib_hardware_version_minor = 0x0C; //0C hardware version minor
    public const byte bib_time = 0x0D; //09:57:50 string format of current time
    /// <summary>
    /// As in the other layouts, the time is 8 bytes (0x0D–0x14) and the date 11 bytes (0x15–0x1F).
    /// </summary>
    public const byte bib_date = 0x15; //Sat Mar  3 2015  string format of current date
    public const byte bib_serial = 0x20; //20 - 18 - serial number of the board (could be written in FLASH information block during manufacturing)
    public const byte bib_processor = 0x30; //30 - 8 - processor description, in this case string
    public const byte bib_app_start = 0x40; //40 - 4 - pointer to the start of the APP area
    public const byte bib_mcu_flash = 0x44; //44 - 4 - flash memory dedicated to MICROCONTROLLER (total flash memory - FLASH INFO)
    public const byte bib_mcu_ram = 0x48; //48 - 4 - RAM dedicated to MICROCONTROLLER
    public const byte bib_mcu_page = 0x4C; //4C - 2 - Flash page size in bytes
    public const byte bib_crc = 0x7E; //7E to 7F  - 2 - CRC of the first 126 bytes in the HEADER SHOULD BE PUT IN THE LAST TWO bytes, sysinfo parser knows that is 

    /// <summary>
    /// The aib fields sit at 0x80–0xFF, directly after the 128-byte header. get_id_from_sysinfo and
    /// bi_from_sysinfo read them when the version byte at Offset + 0x08 is 1. For that version,
    /// Offset is the start of the header and the application fields lie 0x80 bytes further on.
    /// </summary>
    public const byte aib_gallatro_client_code = 0x80;     //customer/client number from GALLATRO point of view excluding all unique identifiers
    public const byte aib_gallatro_product_code = 0x81;     //product number from GALLATRO POV
    public const byte aib_firmware_version_major = 0x82; //firmware version major in the application area
    public const byte aib_firmware_version_minor = 0x83; //firmware version minor in the application area
    /// <summary>
    /// The time takes 0x84 to 0x8B and the date 0x8C to 0x96, read with lengths 8 and 11.
    /// </summary>
    public const byte aib_time = 0x84; //09:57:50 string format of current time when application was built minus unique identifiers
    public const byte aib_date = 0x8C; //Sat Mar  3 2015  string format of current date when application was built minus unique identifiers 
    /// <summary>
    /// These three nvm bytes sit at 0xFB to 0xFD, just before the two CRC bytes at 0xFE and 0xFF
    /// that end the 256-byte span.
    /// </summary>
    public const byte aib_nvm_hi = 0xFB; //FB high nvm version number in application size
    public const byte aib_nvm_lo = 0xFC; //FC  if only hi is valid, then only one nv copy
    public const byte aib_nvm_copies = 0xFD; //FD number of copies of NVM data
    public const byte aib_crc = 0xFE; //FE to FF  - 2 - CRC of the first 126 bytes in the HEADER SHOULD BE PUT IN THE LAST TWO bytes, sysinfo parser knows that is 

    /// <summary>
    /// Every instance method works on this DataSet. INFO holds one row per registered image and
    /// host pairing, and KEYS holds one row per customer/product key. Each sysinfo instance builds
    /// its own copy in the constructor, and the static methods never touch it.
    /// </summary>
    public DataSet GALLATROData;

    /// <summary>
    /// this initialises lists of key and info data required when dealing with the sysinfo pages
    /// </summary>
    public sysinfo()
    {
        // Every method finds the tables by the names "KEYS" and "INFO" and the columns by string.
        // Renaming a table or column means changing each lookup, and the filter strings in
        // add_key, get_prod and isValidBoot as well.
        GALLATROData = new DataSet("GALLATRO");

        GALLATROData.Tables.Add("KEYS");
        // CUST and PROD are Byte columns, so the unboxing casts such as (byte)row["PROD"] in
        // get_prod and isValidBoot succeed. With any other column type those casts would throw
        // InvalidCastException.
        GALLATROData.Tables["KEYS"].Columns.Add("CUST", typeof(System.Byte));
        GALLATROData.Tables["KEYS"].Columns.Add("PROD", typeof(System.Byte));
        // Each KEY cell holds a whole byte array. The constructor adds no keys, so this table
        // stays empty until add_key runs.
        GALLATROData.Tables["KEYS"].Columns.Add("KEY", typeof(System.Byte[]));

        // INFO has no primary key, so one CUST/PROD pair may appear in several rows, one per host
        // bootloader. Select returns every match, isValidBoot checks them all, and get_prod uses
        // only the first.
        GALLATROData.Tables.Add("INFO");
        GALLATROData.Tables["INFO"].Columns.Add("CUST", typeof(System.Byte));
        GALLATROData.Tables["INFO"].Columns.Add("PROD", typeof(System.Byte));
        GALLATROData.Tables["INFO"].Columns.Add("LONGNAME", typeof(System.String));
        GALLATROData.Tables["INFO"].Columns.Add("FILENAME", typeof(System.String));
        GALLATROData.Tables["INFO"].Columns.Add("MCU", typeof(System.String));
        // START and END are inclusive UInt32 bounds. For example, 0x7000–0x3DFFF covers 0x3DFFF -
        // 0x7000 + 1 = 0x37000 bytes (225,280). They are read back with (uint) casts, which need
        // this column type.
        GALLATROData.Tables["INFO"].Columns.Add("START", typeof(System.UInt32));
        GALLATROData.Tables["INFO"].Columns.Add("END", typeof(System.UInt32));


        // The host bootloader of the image, split the same way as CUST/PROD; it is 0xFF/0xFF when
        // the host is prod.NONE.
        GALLATROData.Tables["INFO"].Columns.Add("HOSTCUST", typeof(System.Byte));
        GALLATROData.Tables["INFO"].Columns.Add("HOSTPROD", typeof(System.Byte));

        // The speed argument of AddProduct, which defaults to 115200. Exactly one row in the
        // constructor is registered at 38400.
        GALLATROData.Tables["INFO"].Columns.Add("BAUD", typeof(System.UInt32));
        // Keeps the full 16-bit prod value, for example 0x0D07, next to the split bytes, so the
        // undivided id also appears in export_configs output.
        GALLATROData.Tables["INFO"].Columns.Add("MHEID",typeof(System.UInt16));//one identifier for which product

        // Three-stage chains follow one pattern. A primary bootloader with host prod.NONE takes
        // 0x0000–0x3FFF (16 KiB), a secondary hosted by the primary takes 0x4000–0x6FFF (12 KiB),
        // and the application hosted by the secondary starts at 0x7000. isValidBoot walks from the
        // application to the secondary to the primary through these host fields.
        AddProduct("","MCS32 Bootloader", prod.MCS32_BL, mcu_type.STM32F105VC, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("","MCS32 Secondary Bootloader", prod.MCS32_SEC_BL, mcu_type.STM32F105VC, 0x4000, 0x6FFF, prod.MCS32_BL);
        // The application ends at 0x3DFFF. FlashSize for mcu_type value 1 is 0x40000, so the
        // 0x2000 bytes from 0x3E000 to 0x3FFFF lie outside this range.
        AddProduct("","MCS32", prod.MCS32, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCS32_SEC_BL);
        // Same range and host as the row before, with only the product byte different, so both
        // images fit the same bootloader chain.
        AddProduct("","MCS32 AS SLAVE32", prod.MCS32_AS_SLAVE32, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCS32_SEC_BL);

        AddProduct("","MCSSLAVE32 Bootloader", prod.MCSSLAVE_PRIBOOT, mcu_type.STM32F105VC, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("","MCSSLAVE32 Secondary Bootloader", prod.MCSSLAVE_SECBOOT, mcu_type.STM32F105VC, 0x4000, 0x6FFF, prod.MCSSLAVE_PRIBOOT);
        AddProduct("","MCSSLAVE32", prod.MCSSLAVE_32, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSSLAVE_SECBOOT);

        AddProduct("","MCS16 Bootloader", prod.MCS16_Boot, mcu_type.STM32F105VC, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("","MCS16 Secondary Bootloader", prod.MCS16_Sec_Boot, mcu_type.STM32F105VC, 0x4000, 0x6FFF, prod.MCS16_Boot);
        AddProduct("","MCS16", prod.MCS16, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCS16_Sec_Boot);

        AddProduct("", "MCS8 Bootloader", prod.MCS_8_PRIBOOT, mcu_type.STM32F105VC, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS8 Secondary Bootloader", prod.MCS_8_SECBOOT, mcu_type.STM32F105VC, 0x4000, 0x6FFF, prod.MCS_8_PRIBOOT);
        AddProduct("", "MCS8", prod.MCS_8_APP, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCS_8_SECBOOT);

        AddProduct("", "MCSH16 Bootloader", prod.MCS_H16_PRIBOOT, mcu_type.STM32F105VC, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCSH16 Secondary Bootloader", prod.MCS_H16_SECBOOT, mcu_type.STM32F105VC, 0x4000, 0x6FFF, prod.MCS_H16_PRIBOOT);
        AddProduct("", "MCSH16", prod.MCS_H16_APP, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCS_H16_SECBOOT);

        // This secondary is hosted by the primary with product byte 0x0E under customer 0x0D, the
        // same primary as the family above. isValidBoot therefore accepts that primary for
        // applications hosted by 0xd82.
        AddProduct("", "MCSH16SLAVE Secondary Bootloader", prod.MCS_H16SLAVE_SECBOOT, mcu_type.STM32F105VC, 0x4000, 0x6FFF, prod.MCS_H16_PRIBOOT);
        AddProduct("", "MCSH16SLAVE", prod.MCS_H16SLAVE_APP, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCS_H16SLAVE_SECBOOT);

        AddProduct("", "MCS-DGL Bootloader", prod.MCSDGL_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-DGL Secondary Bootloader", prod.MCSDGL_SECBOOT, mcu_type.STM32F103CB, 0x4000, 0x6FFF, prod.MCSDGL_PRIBOOT);
        AddProduct("", "MCS-DGL", prod.MCSDGL_APP, mcu_type.STM32F103CB, 0x7000, 0x3DFFF, prod.MCSDGL_SECBOOT);

        // A variant with a 20 KiB primary: primary 0x0000–0x4FFF, secondary 0x5000–0x7FFF (12
        // KiB), application 0x8000–0x1EFFF (0x17000 = 94,208 bytes). FlashSize for mcu_type value
        // 2 is 0x20000, so 0x1F000–0x1FFFF lies outside the application range.
        AddProduct("", "MCS-G17 Bootloader", prod.MCS_G17_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-G17 Secondary Bootloader", prod.MCS_G17_SECBOOT, mcu_type.STM32F103CB, 0x5000, 0x7FFF, prod.MCS_G17_PRIBOOT);
        AddProduct("", "MCS-G17", prod.MCS_G17_APP, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_G17_SECBOOT);

        // A two-stage chain. The application is hosted directly by a primary at 0x0000, so
        // isValidBoot decides on its first step without going up a second level.
        AddProduct("", "MCS-U28 Bootloader", prod.MCS_U28_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-U28", prod.MCS_U28_APP, mcu_type.STM32F103CB, 0x5000, 0x1EFFF, prod.MCS_U28_PRIBOOT);

        AddProduct("", "MCS-H25 Bootloader", prod.MCS_H25_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-H25", prod.MCS_H25_APP, mcu_type.STM32F103CB, 0x5000, 0x1EFFF, prod.MCS_H25_PRIBOOT);

        AddProduct("", "MCS-H25 Bootloader PCB509", prod.MCS_H25_PRIBOOT_PCB509, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        // The same application id is registered a second time with another primary as host.
        // get_prod returns the row added first (host 0xda3), while isValidBoot checks both rows
        // and accepts either primary.
        AddProduct("", "MCS-H25", prod.MCS_H25_APP, mcu_type.STM32F103CB, 0x5000, 0x1EFFF, prod.MCS_H25_PRIBOOT_PCB509);

        AddProduct("", "MCS-C7 Bootloader", prod.MCS_C7_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-C7", prod.MCS_C7_APP, mcu_type.STM32F103CB, 0x5000, 0x1EFFF, prod.MCS_C7_PRIBOOT);

        AddProduct("", "IMS-CRP Bootloader", prod.IMS_CRP_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "IMS-CRP Secondary Bootloader", prod.IMS_CRP_SECBOOT, mcu_type.STM32F103CB, 0x5000, 0x7FFF, prod.IMS_CRP_PRIBOOT);
        AddProduct("", "IMS-CRP", prod.IMS_CRP_APP, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.IMS_CRP_SECBOOT);

        AddProduct("", "IMS-URD Bootloader", prod.IMS_URD_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "IMS-URD", prod.IMS_URD_APP, mcu_type.STM32F103CB, 0x5000, 0x1EFFF, prod.IMS_URD_PRIBOOT);

        // The same three-stage split as the 20 KiB-primary layout above, on mcu_type value 6 with
        // FlashSize 0x20000. Every application id in this group shares the 0x8000–0x1EFFF range
        // and the secondary host.
        AddProduct("", "MCS-DDSA200 Primary Bootloader", prod.MCS_DDSA200_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-DDSA200 Secondary Bootloader", prod.MCS_DDSA200_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_DDSA200_PRIBOOT);
        AddProduct("", "MCS-DDSA200_APP", prod.MCS_DDSA200_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_CAN", prod.MCS_DDSA200_APP_CAN, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_UK", prod.MCS_DDSA200_APP_UK, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_ZA", prod.MCS_DDSA200_APP_ZA, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_AU1", prod.MCS_DDSA200_APP_AU1, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_EE1", prod.MCS_DDSA200_APP_EE1, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_UK2", prod.MCS_DDSA200_APP_UK2, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_DE1", prod.MCS_DDSA200_APP_DE1, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);
        AddProduct("", "MCS-DDSA200_UK3", prod.MCS_DDSA_APP_UK3, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DDSA200_SECBOOT);

        AddProduct("", "MCS-DSA100 Primary Bootloader", prod.MCS_DSA100_PRIBOOT, mcu_type.STM32L433RB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-DSA100 Secondary Bootloader", prod.MCS_DSA100_SECBOOT, mcu_type.STM32L433RB, 0x5000, 0x7FFF, prod.MCS_DSA100_PRIBOOT);
        AddProduct("", "MCS-DSA100_APP", prod.MCS_DSA100_APP, mcu_type.STM32L433RB, 0x8000, 0x1EFFF, prod.MCS_DSA100_SECBOOT);

        // Five primary bootloaders share the range 0x0000–0x1FFFF (128 KiB) on mcu_type value 18,
        // for which pgm256bit returns true.
        AddProduct("", "MCS-NX-8-S100 Primary Bootloader", prod.MCS_NX_8_S100_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-16-S100 Primary Bootloader", prod.MCS_NX_16_S100_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-24-S100 Primary Bootloader", prod.MCS_NX_24_S100_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-32-S100 Primary Bootloader", prod.MCS_NX_32_S100_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-64-S100 Primary Bootloader", prod.MCS_NX_64_S100_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        // One application id is registered once per primary, always with the range 0x20000–0x7FFFF
        // (0x60000 = 393,216 bytes), ending at FlashSize 0x80000 minus 1. There is no secondary
        // stage, so isValidBoot matches the primary on its first step. get_prod returns the first
        // of these rows, whose host is 0xd83.
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_8_S100_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_16_S100_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_24_S100_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_32_S100_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_64_S100_PRIBOOT);


        AddProduct("", "MCS-NX-8-S200 Primary Bootloader", prod.MCS_NX_8_S200_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-16-S200 Primary Bootloader", prod.MCS_NX_16_S200_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-24-S200 Primary Bootloader", prod.MCS_NX_24_S200_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-32-S200 Primary Bootloader", prod.MCS_NX_32_S200_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-64-S200 Primary Bootloader", prod.MCS_NX_64_S200_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        // The same application id is also registered under each S200 and NS primary. Counted with
        // the rows above, isValidBoot accepts any of fifteen primaries for it.
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_8_S200_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_16_S200_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_24_S200_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_32_S200_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_64_S200_PRIBOOT);
        // This application id gets a single row, hosted by 0xda6, so isValidBoot accepts only that
        // primary for it.
        AddProduct("", "MCS-NX_APP-S200", prod.MCS_NX_S200_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_8_S200_PRIBOOT);

        AddProduct("", "MCS-NX-8-NS Primary Bootloader", prod.MCS_NX_8_NS_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-16-NS Primary Bootloader", prod.MCS_NX_16_NS_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-24-NS Primary Bootloader", prod.MCS_NX_24_NS_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-32-NS Primary Bootloader", prod.MCS_NX_32_NS_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX-64-NS Primary Bootloader", prod.MCS_NX_64_NS_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_8_NS_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_16_NS_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_24_NS_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_32_NS_PRIBOOT);
        AddProduct("", "MCS-NX_APP-S100", prod.MCS_NX_S100_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_64_NS_PRIBOOT);
        // This application id gets a single row, hosted by 0xdad, so isValidBoot accepts only that
        // primary for it.
        AddProduct("", "MCS-NX_APP-NS", prod.MCS_NX_NS_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NX_8_NS_PRIBOOT);

        AddProduct("", "MCS-NXE-12 Primary Bootloader", prod.MCS_NXE_12_PRIBOOT, mcu_type.STM32H723ZE, 0x0000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-NXE_APP", prod.MCS_NXE_APP, mcu_type.STM32H723ZE, 0x20000, 0x7FFFF, prod.MCS_NXE_12_PRIBOOT);

        // A small layout on mcu_type value 19: the primary takes 0x0000–0x2FFF (12 KiB) and the
        // application 0x3000–0x7FFF (20 KiB), ending at FlashSize 0x8000 minus 1.
        AddProduct("", "MCS-NX_080 Primary Bootloader", prod.MCS_NX_080_PRIBOOT, mcu_type.STM32G030C6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "MCS-NX_080_LF Primary Bootloader", prod.MCS_NX_080_LF_PRIBOOT, mcu_type.STM32G030C6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "MCS-NX_080_APP", prod.MCS_NX_080_APP, mcu_type.STM32G030C6, 0x3000, 0x7FFF, prod.MCS_NX_080_PRIBOOT);
        // The application id is repeated with the second primary as host, so either primary passes
        // isValidBoot.
        AddProduct("", "MCS-NX_080_APP", prod.MCS_NX_080_APP, mcu_type.STM32G030C6, 0x3000, 0x7FFF, prod.MCS_NX_080_LF_PRIBOOT);

        AddProduct("", "MCS-NX_440 Primary Bootloader", prod.MCS_NX_440_PRIBOOT, mcu_type.STM32G030C6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "MCS-NX_440_APP", prod.MCS_NX_440_APP, mcu_type.STM32G030C6, 0x3000, 0x7FFF, prod.MCS_NX_440_PRIBOOT); 

        AddProduct("", "MCS-G4 Primary Bootloader", prod.MCS_G4_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-G4 Secondary Bootloader", prod.MCS_G4_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_G4_PRIBOOT);
        AddProduct("", "MCS-G4", prod.MCS_G4_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_G4_SECBOOT);

        AddProduct("", "MCS-LPF10 Primary Bootloader", prod.MCS_LPF10_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-LPF10 Secondary Bootloader", prod.MCS_LPF10_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_LPF10_PRIBOOT);
        AddProduct("", "MCS-LPF10-APP_0", prod.MCS_LPF10_APP0, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LPF10_SECBOOT);
        AddProduct("", "MCS-LPF10-APP_1", prod.MCS_LPF10_APP1, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LPF10_SECBOOT);
        AddProduct("", "MCS-LPF10-APP_2", prod.MCS_LPF10_APP2, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LPF10_SECBOOT);
        AddProduct("", "MCS-LPF10-APP_3", prod.MCS_LPF10_APP3, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LPF10_SECBOOT);
        AddProduct("", "MCS-LPF10-APP_4", prod.MCS_LPF10_APP4, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LPF10_SECBOOT);

        // The primary takes 0x0000–0x37FF (14 KiB) and the applications 0x3800–0xEFFF (0xB800 =
        // 47,104 bytes). FlashSize for mcu_type value 14 is 0x10000, leaving 0xF000–0xFFFF
        // outside.
        AddProduct("", "MCS-LPF10 PCB481 Bootloader", prod.MCS_LPF10_PCB481_PRIBOOT, mcu_type.STM32F071C8, 0x0000, 0x37FF, prod.NONE); 
        AddProduct("", "MCS-LPF10-PCB481-APP_0", prod.MCS_LPF10_PCB481_APP0, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF10_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF10-PCB481-APP_1", prod.MCS_LPF10_PCB481_APP1, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF10_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF10-PCB481-APP_2", prod.MCS_LPF10_PCB481_APP2, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF10_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF10-PCB481-APP_3", prod.MCS_LPF10_PCB481_APP3, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF10_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF10-PCB481-APP_4", prod.MCS_LPF10_PCB481_APP4, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF10_PCB481_PRIBOOT);

        AddProduct("", "MCS-LPF12 Primary Bootloader", prod.MCS_LPF12_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-LPF12 Secondary Bootloader", prod.MCS_LPF12_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_LPF12_PRIBOOT);
        AddProduct("", "MCS-LPF12", prod.MCS_LPF12_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LPF12_SECBOOT);

        AddProduct("", "MCS-MBC Primary Bootloader", prod.MCS_MBC_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-MBC Secondary Bootloader", prod.MCS_MBC_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_MBC_PRIBOOT);
        AddProduct("", "MCS-MBC", prod.MCS_MBC_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_MBC_SECBOOT);

        AddProduct("", "MCS-S4 Primary Bootloader", prod.MCS_S4_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-S4 Secondary Bootloader", prod.MCS_S4_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_S4_PRIBOOT);
        AddProduct("", "MCS-S4", prod.MCS_S4_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_S4_SECBOOT);

        AddProduct("", "MCS-LBC20 Primary Bootloader", prod.MCS_LBC20_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-LBC20 Secondary Bootloader", prod.MCS_LBC20_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_LBC20_PRIBOOT);
        AddProduct("", "MCS-LBC20", prod.MCS_LBC20_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LBC20_SECBOOT);

        AddProduct("", "MCS-VOC Primary Bootloader", prod.MCS_VOC_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-VOC Secondary Bootloader", prod.MCS_VOC_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_VOC_PRIBOOT);
        AddProduct("", "MCS-VOC", prod.MCS_VOC_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_VOC_SECBOOT);

        AddProduct("", "MCS-CIM Primary Bootloader", prod.MCS_CIM_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-CIM Secondary Bootloader", prod.MCS_CIM_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_CIM_PRIBOOT);
        AddProduct("", "MCS-CIM", prod.MCS_CIM_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_CIM_SECBOOT);

        AddProduct("", "MCS-MATRIX_26 Primary Bootloader", prod.MCS_MATRIX_26_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-MATRIX_48 Primary Bootloader", prod.MCS_MATRIX_48_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        // The secondary is registered twice, once per primary. Looking up host 0xd03 returns both
        // rows, so applications hosted by it pass isValidBoot with either primary.
        AddProduct("", "MCS-MATRIX Secondary Bootloader", prod.MCS_MATRIX_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_MATRIX_26_PRIBOOT);
        AddProduct("", "MCS-MATRIX Secondary Bootloader", prod.MCS_MATRIX_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_MATRIX_48_PRIBOOT);
        AddProduct("", "MCS-MATRIX-FLIP", prod.MCS_MATRIX_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_MATRIX_SECBOOT);
        AddProduct("", "MCS-MATRIX-FIX", prod.MCS_MATRIX_FIX_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_MATRIX_SECBOOT);

        AddProduct("", "MCS-DSA60 Primary Bootloader", prod.MCS_DSA60_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-DSA60 Secondary Bootloader", prod.MCS_DSA60_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_DSA60_PRIBOOT);
        AddProduct("", "MCS-DSA60_CAN", prod.MCS_DSA60_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_UK2_W-Y", prod.MCS_DSA60_APP_UK2, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_UK3_W-Y-2T", prod.MCS_DSA60_APP_UK3, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_UK4_W-Y-2T-P", prod.MCS_DSA60_APP_UK4, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_ZA_METPOS_W-Y-P", prod.MCS_DSA60_APP_METROPOS, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_ZA_METNEG_W-Y-P", prod.MCS_DSA60_APP_METRONEG, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_ZA_PA", prod.MCS_DSA60_APP_PA, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_ZA_PA2", prod.MCS_DSA60_APP_PA2, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_ZA_LOUDCRUISER", prod.MCS_DSA_APP_ZA_LOUDCRUISER, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);
        AddProduct("", "MCS-DSA60_APP_GTV1", prod.MCS_DSA60_APP_GTV1, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA60_SECBOOT);

        AddProduct("", "MCS-DSA80 Primary Bootloader", prod.MCS_DSA80_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-DSA80 Secondary Bootloader", prod.MCS_DSA80_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_DSA80_PRIBOOT);
        AddProduct("", "MCS-DSA80_CAN", prod.MCS_DSA80_APP_CAN, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_UK2_W-Y", prod.MCS_DSA80_APP_UK2, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_UK3_W-Y-2T", prod.MCS_DSA80_APP_UK3, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_UK4_W-Y-2T-P", prod.MCS_DSA80_APP_UK4, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_ZA_METPOS_W-Y-P", prod.MCS_DSA80_APP_METROPOS, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_ZA_METNEG_W-Y-P", prod.MCS_DSA80_APP_METRONEG, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_AU", prod.MCS_DSA80_APP_AU, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_DE", prod.MCS_DSA80_APP_DE, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        AddProduct("", "MCS-DSA80_MPIR", prod.MCS_DSA80_APP_MPIR, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_DSA80_SECBOOT);
        // The primary takes 0x0000–0x3FFF and the application 0x4000–0xFFFF, which reaches the end
        // of FlashSize 0x10000 for mcu_type value 12.
        AddProduct("", "IMS-PBS Bootloader", prod.IMS_PBS_PRIBOOT, mcu_type.STM32L010K8, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "IMS-PBS", prod.IMS_PBS_APP, mcu_type.STM32L010K8, 0x4000, 0xFFFF, prod.IMS_PBS_PRIBOOT);

        
        AddProduct("", "MCS-LSA Primary Bootloader", prod.MCS_LSA_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-LSA Secondary Bootloader", prod.MCS_LSA_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_LSA_PRIBOOT);
        AddProduct("", "MCS-LSA", prod.MCS_LSA_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_LSA_SECBOOT);

        AddProduct("", "MCS-ARC Primary Bootloader", prod.MCS_ARC_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-ARC Secondary Bootloader", prod.MCS_ARC_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.MCS_ARC_PRIBOOT);
        AddProduct("", "MCS-ARC", prod.MCS_ARC_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.MCS_ARC_SECBOOT);

        // A two-stage layout with a 16 KiB primary; the application runs 0x4000–0x1F7FF (0x1B800 =
        // 112,640 bytes), stopping 0x800 bytes short of FlashSize 0x20000.
        AddProduct("", "MCS-SE_SIREN_BOOT", prod.MCS_SE_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-SE_SIREN_UK", prod.MCS_SE, mcu_type.STM32F103CB, 0x4000, 0x1F7FF, prod.MCS_SE_BL);
        AddProduct("", "MCS-SE_SIREN_RSA", prod.MCS_SE_RSA, mcu_type.STM32F103CB, 0x4000, 0x1F7FF, prod.MCS_SE_BL);
        AddProduct("", "MCS-SE_SIREN_ZA", prod.MCS_SE_ZA, mcu_type.STM32F103CB, 0x4000, 0x1F7FF, prod.MCS_SE_BL);
        AddProduct("", "MCS-SE_SIREN_EU", prod.MCS_SE_EU, mcu_type.STM32F103CB, 0x4000, 0x1F7FF, prod.MCS_SE_BL);
        AddProduct("", "MCS-5E_ULS_BOOT", prod.MCS_5E_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-5E_ULS", prod.MCS_5E, mcu_type.STM32F103CB, 0x4000, 0x1F7FF, prod.MCS_5E_BL);
        AddProduct("", "MCS-LBC Bootloader", prod.MCS_LBC_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-LBC", prod.MCS_LBC, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_BL);
        AddProduct("", "MCS-LBC-DIR", prod.MCS_LBC_DIR, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_BL);
        AddProduct("", "MCS-LBC-24VDIM", prod.MCS_LBC_24VDIM, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_BL);
        AddProduct("", "MCS-LBC-DQC", prod.MCS_LBC_DQ, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_BL);
        AddProduct("", "MCS-LBC-250K", prod.MCS_LBC_250K, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_BL);
        AddProduct("", "MCS-LBC-FORDTRN16", prod.MCS_LBC_FRD_TRNST16, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_BL);
        AddProduct("", "MCS-LBC-WAKE", prod.MCS_LBC_WAKE, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_BL);
        // mcu_type value 10 has no case in product_info.FlashSize or MCUFamily, so both return 0
        // for these two rows.
        AddProduct("", "BDY-TSC-EXP Primary Bootloader", prod.BDY_TSCEXP_PRIBOOT, mcu_type.STM32F051K6, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "BDY-TSC-EXP_CLEANSE", prod.BDY_TSCEXP_CLEANSE, mcu_type.STM32F051K6, 0x4000, 0x7BFF, prod.BDY_TSCEXP_PRIBOOT);
        // A larger layout on mcu_type value 11: primary 0x0000–0x7FFF (32 KiB), secondary
        // 0x8000–0xFFFF, and application 0x10000–0xFFFFF (983,040 bytes), up to FlashSize
        // 0x100000.
        AddProduct("", "BDY-TSC Primary Bootloader", prod.BDY_TSC_PRIBOOT, mcu_type.STM32F767BG, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "BDY-TSC Secondary Bootloader", prod.BDY_TSC_SECBOOT, mcu_type.STM32F767BG, 0x8000, 0xFFFF, prod.BDY_TSC_PRIBOOT);
        AddProduct("", "BDY-TSC", prod.BDY_TSC_CLEANSE, mcu_type.STM32F767BG, 0x00010000, 0x000FFFFF, prod.BDY_TSC_SECBOOT);

        AddProduct("", "IMS-CCU Primary Bootloader", prod.IMS_CCU_PRIBOOT, mcu_type.STM32F767BG, 0x0000, 0x7FFF, prod.NONE);
        // The secondary starts at 0x18000, so 0x8000–0x17FFF (64 KiB) between the end of the
        // primary and the start of the secondary belongs to no row of this chain.
        AddProduct("", "IMS-CCU Secondary Bootloader", prod.IMS_CCU_SECBOOT, mcu_type.STM32F767BG, 0x18000, 0x1FFFF, prod.IMS_CCU_PRIBOOT);
        AddProduct("", "IMS-CCU", prod.IMS_CCU_APP, mcu_type.STM32F767BG, 0x00020000, 0x000FFFFF, prod.IMS_CCU_SECBOOT);

        AddProduct("", "IMS-TVDU Primary Bootloader", prod.IMS_TVDU_PRIBOOT, mcu_type.STM32F767BG, 0x0000, 0x3FFF, prod.NONE);
        // The secondary starts at 0xC000, leaving 0x4000–0xBFFF (32 KiB) after the 16 KiB primary
        // outside every row of this chain.
        AddProduct("", "IMS-TVDU Secondary Bootloader", prod.IMS_TVDU_SECBOOT, mcu_type.STM32F767BG, 0xC000, 0xFFFF, prod.IMS_TVDU_PRIBOOT);
        AddProduct("", "IMS-TVDU", prod.IMS_TVDU_APP, mcu_type.STM32F767BG, 0x00010000, 0x000FFFFF, prod.IMS_TVDU_SECBOOT);

        AddProduct("", "IMS-TVDUTEST Primary Bootloader", prod.IMS_TSCT_PRIBOOT, mcu_type.STM32F767BG, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "IMS-TVDUTEST Secondary Bootloader", prod.IMS_TSCT_SECBOOT, mcu_type.STM32F767BG, 0xC000, 0xFFFF, prod.IMS_TSCT_PRIBOOT);
        AddProduct("", "IMS-TVDUTEST", prod.IMS_TSCT_APP, mcu_type.STM32F767BG, 0x00010000, 0x000FFFFF, prod.IMS_TSCT_SECBOOT);

        // Two primaries that differ only in product id. The secondary below is registered once for
        // each, so the application hosted by that secondary passes isValidBoot with either one.
        AddProduct("", "MCS-TSC Primary Bootloader", prod.MCS_TSC_PRIBOOT_767, mcu_type.STM32F767BG, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "MCS-TSC Primary Bootloader", prod.MCS_TSC_PRIBOOT_777, mcu_type.STM32F767BG, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "MCS-TSC Secondary Bootloader", prod.MCS_TSC_SECBOOT, mcu_type.STM32F767BG, 0x18000, 0x1FFFF, prod.MCS_TSC_PRIBOOT_767);
        AddProduct("", "MCS-TSC Secondary Bootloader", prod.MCS_TSC_SECBOOT, mcu_type.STM32F767BG, 0x18000, 0x1FFFF, prod.MCS_TSC_PRIBOOT_777);
        AddProduct("", "MCS-TSC", prod.MCS_TSC_APP, mcu_type.STM32F767BG, 0x00020000, 0x000FFFFF, prod.MCS_TSC_SECBOOT);

        // mcu_type value 21, for which pgm256bit returns true. The primary takes 0x00000–0x1FFFF,
        // the secondary 0x20000–0x3FFFF, and the application 0x40000–0x1FFFFF (1,835,008 bytes),
        // ending at FlashSize 0x200000 minus 1.
        AddProduct("", "MCS-GDU Primary Bootloader", prod.MCS_GDU_PRIBOOT, mcu_type.STM32H743BI,   0x00000, 0x1FFFF, prod.NONE);
        AddProduct("", "MCS-GDU Secondary Bootloader", prod.MCS_GDU_SECBOOT, mcu_type.STM32H743BI, 0x20000, 0x3FFFF, prod.MCS_GDU_PRIBOOT);
        AddProduct("", "MCS-GDU", prod.MCS_GDU_APP, mcu_type.STM32H743BI,                          0x40000, 0x1FFFFF, prod.MCS_GDU_SECBOOT);

        // This secondary is hosted by a primary that also hosts two-stage applications directly.
        // Its own applications run 0x8000–0x13FFF (0xC000 = 49,152 bytes).
        AddProduct("", "MCS-LBC CANIO Secondary Bootloader", prod.MCS_LBC_CANIO_SECBOOT, mcu_type.STM32F103CB, 0x4000, 0x7FFF, prod.MCS_LBC_BL);
        AddProduct("", "MCS-LBC CANIO", prod.MCS_LBC_CANIO, mcu_type.STM32F103CB, 0x8000, 0x13FFF, prod.MCS_LBC_CANIO_SECBOOT);
        AddProduct("", "MCS-LBC_CANIO_SPEC1", prod.MCS_LBC_CANIO_SPEC1, mcu_type.STM32F103CB, 0x8000, 0x13FFF, prod.MCS_LBC_CANIO_SECBOOT);

        AddProduct("", "MCS-LBC-CAN Bootloader", prod.MCS_LBC_CAN_BOOT, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-LBC-CAN", prod.MCS_LBC_CAN, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_CAN_BOOT);
        AddProduct("", "MCS_LBC_CAN_PBD1", prod.MCS_LBC_CAN_PGT_BOX_DSH1, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_LBC_CAN_BOOT);

        AddProduct("", "MCS-F5 Bootloader", prod.MCS_F5_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-F5", prod.MCS_F5, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_F5_BL);
        AddProduct("", "MCS-F5-LSA", prod.MCS_F5_LSA, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_F5_BL);

        AddProduct("", "MCS-F14 Bootloader", prod.MCS_F14_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-F14", prod.MCS_F14, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_F14_BL);

        AddProduct("", "MCS-F16 Bootloader", prod.MCS_F16_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-F16", prod.MCS_F16, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_F16_BL);

        AddProduct("", "MCS-T8 Bootloader", prod.MCS_T8_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-T8_UK", prod.MCS_T8_UK, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T8_BL);
        AddProduct("", "MCS-T8_RSA", prod.MCS_T8_RSA, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T8_BL);
        AddProduct("", "MCS-T8_LSA", prod.MCS_T8_LSA, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T8_BL);
        AddProduct("", "MCS-T8_EU", prod.MCS_T8_EU, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T8_BL);

        AddProduct("", "MCS-T6_BOOT", prod.MCS_T6_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-T6_EU", prod.MCS_T6_APP, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T6_PRIBOOT);

        AddProduct("", "FAL-T6 Bootloader", prod.FAL_T6_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "FAL-T6", prod.FAL_T6_APP, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.FAL_T6_PRIBOOT);

        AddProduct("", "MCS-E6_BOOT", prod.MCS_E6_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-E6", prod.MCS_E6_APP, mcu_type.STM32F303CB, 0x4000, 0x1EFFF, prod.MCS_E6_PRIBOOT);

        AddProduct("", "MCS-T10 Bootloader", prod.MCS_T10_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-T10", prod.MCS_T10, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T10_BL);

        AddProduct("", "MCS-T16 Bootloader", prod.MCS_T16_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-T16", prod.MCS_T16, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T16_BL);
        AddProduct("", "MCS-T16_VCI_SIM", prod.MCS_T16_VCI_SIM, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T16_BL);
        AddProduct("", "MCS-T16_AIC_RMT", prod.MCS_T16_AIC_RMT, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T16_BL);
        AddProduct("", "MCS-T16_GYROCAL", prod.MCS_T16_GYROCAL, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T16_BL);
        AddProduct("", "MCS-T16_MHETEST", prod.MCS_T16_TEST, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_T16_BL);


        AddProduct("", "MCS-T17_BOOT", prod.MCS_T17_BL, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-T17", prod.MCS_T17, mcu_type.STM32F103CB, 0x5000, 0x1EFFF, prod.MCS_T17_BL);

        AddProduct("", "MCS-TST-DGL_BOOT", prod.MCS_TSTDGL_BL, mcu_type.STM32F105VC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "MCS-TST-DGL_CAN", prod.MCS_TSTDGL_CAN, mcu_type.STM32F105VC, 0x8000, 0x3DFFF, prod.MCS_TSTDGL_BL);
        AddProduct("", "MCS-TST-DGL", prod.MCS_TSTDGL, mcu_type.STM32F105VC, 0x8000, 0x3DFFF, prod.MCS_TSTDGL_BL);
        AddProduct("", "MCS-TST-DGL_RF", prod.MCS_TSTDGL_RF, mcu_type.STM32F105VC, 0x8000, 0x3DFFF, prod.MCS_TSTDGL_BL);

        AddProduct("", "MCS-6E_BOOT", prod.MCS_6E_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-6E", prod.MCS_6E_CAN, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_MCC", prod.MCS_6E_MCC, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_REL", prod.MCS_6E_REL, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_WMP", prod.MCS_6E_WMP, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_999AR", prod.MCS_6E_999AR, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_ADV999AR", prod.MCS_6E_ADV999AR, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_QUATTRO", prod.MCS_6E_QUATTRO, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_CAN_10DV7", prod.MCS_6E_CAN_10V7, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);
        AddProduct("", "MCS-6E_CAN_20DV0", prod.MCS_6E_CAN_20V0, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_BL);

        AddProduct("", "MCS-6E_CFG_BOOT", prod.MCS_6E_CFG_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-6E_CFG_100K_A0", prod.MCS_6E_CFG_100K_A0, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_CFG_BL);
        AddProduct("", "MCS-6E_CFG_250K_A1", prod.MCS_6E_CFG_250K_A1, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.MCS_6E_CFG_BL);

        AddProduct("", "MCS-SSA-BOOT", prod.MCS_SSA_BL, mcu_type.STM32F103CB, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "MCS-SSA-UK2_W-Y", prod.MCS_SSA_UK_2TONE, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-UK2_W-Y_IAH", prod.MCS_SSA_UK_2TONE_IAH, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-UK3_W-Y-2T", prod.MCS_SSA_UK_3TONE, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-UK3_W-Y-2T_IAH", prod.MCS_SSA_UK_3TONE_IAH, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-UK4_W-Y-2T-P", prod.MCS_SSA_UK_4TONE, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-UK4_W-Y-2T-P_IAH", prod.MCS_SSA_UK_4TONE_IAH, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-UK_W-Y-STDBY", prod.MCS_SSA_UK_W_Y_STDBY, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-BOT_W-Y-P", prod.MCS_SSA_BOT_WYP, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-NL", prod.MCS_SSA_DUTCH, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-ZA_STD", prod.MCS_SSA_RSA_STD, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-CAN", prod.MCS_SSA_CAN, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-AT", prod.MCS_SSA_AUSTRIA, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-BLASTING", prod.MCS_SSA_BLAST, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-SLAVE", prod.MCS_SSA_SLAVE, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-FR", prod.MCS_SSA_FR, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-DE", prod.MCS_SSA_DE, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-IT", prod.MCS_SSA_IT, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-BE", prod.MCS_SSA_BE, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-TONEDEMO", prod.MCS_SSA_TONEDEMO, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-NL", prod.MCS_SSA_NL, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-SSA-UK-3TONE-COVERT", prod.MCS_SSA_UK_3TONE_COVERT, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_SSA_BL);
        AddProduct("", "MCS-GDS_BOOT", prod.MCS_GDS_BL, mcu_type.STM32F103VC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "MCS-GDS", prod.MCS_GDS, mcu_type.STM32F103VC, 0x8000, 0x3DFFF, prod.MCS_GDS_BL);
        // A 36 KiB primary at 0x0000–0x8FFF, with the application from 0x9000.
        AddProduct("", "MCS-AIC_BOOT", prod.MCS_AIC_BL, mcu_type.STM32F105VC, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "MCS-AIC", prod.MCS_AIC, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.MCS_AIC_BL);
        AddProduct("", "GSM-GM_Bootloader", prod.GSM_GM_BL, mcu_type.STM32F103CB, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "GSM-GM", prod.GSM_GM, mcu_type.STM32F103CB, 0x9000, 0x1EFFF, prod.GSM_GM_BL);
        AddProduct("", "IMS-RCM_BOOT", prod.IMS_RCM_BOOT, mcu_type.STM32F105VC, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "IMS-RCM", prod.IMS_RCM, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_BOOT);

        AddProduct("", "IMS-RCM_DEV_TEST", prod.IMS_RCM_GPS_TEST, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_BOOT);
        AddProduct("", "IMS-RCM_TS", prod.IMS_RCM_TS, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_BOOT);
        AddProduct("", "IMS-RCM_RF_UG_GW", prod.IMS_RCM_RF_UG_GW, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_BOOT);
        AddProduct("", "IMS-RCM_PPSTS", prod.IMS_RCM_PPSTS, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_BOOT);

        // The host 0xAB is registered further down. Host links are stored as plain numbers, so
        // registration order does not matter to isValidBoot; it only decides which row get_prod
        // returns first.
        AddProduct("", "IMS-RCM_UDR_PPSTS", prod.IMS_RCM_UDR_PPSTS, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_UDR_BOOT);
        AddProduct("", "IMS-PPS_BOOT", prod.IMS_PPS_PRIBOOT, mcu_type.STM32F103VC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-PPS_BOOT_SEC", prod.IMS_PPS_SECBOOT, mcu_type.STM32F103VE, 0x8000, 0xEFFF, prod.IMS_PPS_PRIBOOT);
        // The application starts at 0xF000, right after the secondary ends at 0xEFFF, and runs to
        // 0x3DFFF.
        AddProduct("", "IMS-PPS", prod.IMS_PPS, mcu_type.STM32F103VC, 0x0000F000, 0x3DFFF, prod.IMS_PPS_SECBOOT);

        AddProduct("", "IMS-VIS_BOOT", prod.IMS_VIS_BOOT, mcu_type.STM32F103VC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-VIS", prod.IMS_VIS, mcu_type.STM32F103VC, 0x8000, 0x3DFFF, prod.IMS_VIS_BOOT);

        AddProduct("", "IMS-VIS2_BOOT", prod.IMS_VIS2_BOOT, mcu_type.STM32F103VC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-VIS2", prod.IMS_VIS2, mcu_type.STM32F103VC, 0x8000, 0x3DFFF, prod.IMS_VIS2_BOOT);

        // The primary takes 0x0000–0xBFFF (48 KiB), the secondary 0xC000–0xEFFF (12 KiB), and the
        // application 0xF000–0x7DFFF (454,656 bytes) on a part whose FlashSize is 0x80000.
        AddProduct("", "IMS-VDU_BOOT", prod.IMS_VDU_BOOT, mcu_type.STM32F103VE, 0x0000, 0xBFFF, prod.NONE);
        AddProduct("", "IMS-VDU_BOOT_SEC", prod.IMS_VDU_BOOT_SEC, mcu_type.STM32F103VE, 0xC000, 0xEFFF, prod.IMS_VDU_BOOT);
        AddProduct("", "IMS-VDU", prod.IMS_VDU, mcu_type.STM32F103VE, 0xF000, 0x7DFFF, prod.IMS_VDU_BOOT_SEC);
        AddProduct("", "IMS-VDU-TS", prod.IMS_VDU_TS, mcu_type.STM32F103VE, 0xF000, 0x7DFFF, prod.IMS_VDU_BOOT_SEC);
        AddProduct("", "IMS-VDU-MobileTS", prod.IMS_VDU_MobileTS, mcu_type.STM32F103VE, 0xF000, 0x7DFFF, prod.IMS_VDU_BOOT_SEC);
        AddProduct("", "IMS-VDU-RTLS", prod.IMS_VDU_RTLS, mcu_type.STM32F103VE, 0xF000, 0x7DFFF, prod.IMS_VDU_BOOT_SEC);

        AddProduct("", "IMS-VTI_BOOT", prod.IMS_VTI_BOOT, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "IMS-VTI", prod.IMS_VTI, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.IMS_VTI_BOOT);
        AddProduct("", "IMS-RTD_BOOT", prod.IMS_RTD_BOOT, mcu_type.STM32F105VC, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "IMS-RTD", prod.IMS_RTD, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RTD_BOOT);
        AddProduct("", "IMS-RTD_CRANE", prod.IMS_RTD_CRANE, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RTD_BOOT);
        AddProduct("", "IMS-RTLS-PPS2_BOOT", prod.IMS_RTLS_PPS2_BOOT, mcu_type.STM32F103VE, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-RTLS-PPS2_RP", prod.IMS_RTLS_PPS2_RP, mcu_type.STM32F103VE, 0x8000, 0x3DFFF, prod.IMS_RTLS_PPS2_BOOT);
        AddProduct("", "IMS-RTLS-PPS2_R", prod.IMS_RTLS_PPS2_R, mcu_type.STM32F103VE, 0x8000, 0x3DFFF, prod.IMS_RTLS_PPS2_BOOT);
        AddProduct("", "IMS-PPS2_BOOT", prod.MCS_SSA_UK_3TONE_COVERT, mcu_type.STM32F103VE, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-PPS2_P", prod.IMS_PPS2_P, mcu_type.STM32F103VE, 0x8000, 0x3DFFF, prod.MCS_SSA_UK_3TONE_COVERT);
        AddProduct("", "IMS-RTLS_BOOT", prod.IMS_RTLS_BOOT, mcu_type.STM32F103VE, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-RTLS_R", prod.IMS_RTLS_R, mcu_type.STM32F103VE, 0x8000, 0x3DFFF, prod.IMS_RTLS_BOOT);

        AddProduct("", "IMS-RCM_SYNC_BOOT", prod.IMS_RCM_SYNC_BOOT, mcu_type.STM32F105VC, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "IMS-RCM_SYNC", prod.IMS_RCM_SYNC, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_SYNC_BOOT);

        AddProduct("", "IMS-LDV_BOOT", prod.IMS_LDV_BOOT, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "IMS-LDV", prod.IMS_LDV, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.IMS_LDV_BOOT);

        AddProduct("", "IMS-RCM_UDR_BOOT", prod.IMS_RCM_UDR_BOOT, mcu_type.STM32F105VC, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "IMS-RCM_UDR", prod.IMS_RCM_UDR, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_UDR_BOOT);
        AddProduct("", "IMS-RCM_UDR_TS", prod.IMS_RCM_UDR_TS, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_UDR_BOOT);
        AddProduct("", "IMS-RCM_UDR_RTLS_BOOT", prod.IMS_RCM_UDR_RTLS_BOOT, mcu_type.STM32F105VC, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "IMS-RCM_UDR_RTLS", prod.IMS_RCM_UDR_RTLS, mcu_type.STM32F105VC, 0x9000, 0x3DFFF, prod.IMS_RCM_UDR_RTLS_BOOT);

        // The smallest chains, on mcu_type value 0 with FlashSize 0x8000. The primary takes
        // 0x0000–0x2FFF and the application 0x3000–0x77FF (18,432 bytes), leaving 0x7800–0x7FFF
        // outside.
        AddProduct("", "MCS-DMF_BOOT", prod.MCS_DMF_BOOT, mcu_type.STM32F050F6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "MCS-DMF", prod.MCS_DMF, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.MCS_DMF_BOOT);
        AddProduct("", "MCS-DMF_IND-INH", prod.MCS_DMF_IND_INH, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.MCS_DMF_BOOT);
        AddProduct("", "MCS-DMF_VS", prod.MCS_DMF_DIM_FL, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.MCS_DMF_BOOT);
        AddProduct("", "MCS-DMF_PWM-DIM1", prod.MCS_DMF_PMW_DIM1, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.MCS_DMF_BOOT);
        AddProduct("", "MCS-DMF_PWM-DIM2", prod.MCS_DMF_PMW_DIM2, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.MCS_DMF_BOOT);
        AddProduct("", "MCS-DMF_MAN-DIM1", prod.MCS_DMF_PMW_MAN_DIM1, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.MCS_DMF_BOOT);
        AddProduct("", "MCS-DMF_RUNBOOT", prod.MCS_DMF_RUN_BOOT, mcu_type.STM32F050F6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "MCS-DMF_RUN", prod.MCS_DMF_RUN, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.MCS_DMF_RUN_BOOT);

        // A three-stage chain with a 16 KiB primary and a 12 KiB secondary. Eight application ids
        // below share the range 0x7000–0x3DFFF and the same secondary host.
        AddProduct("", "MCS-BRIDGE Primary Bootloader", prod.MCSBR_PRIBOOT, mcu_type.STM32F105VC, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "MCS-BRIDGE Secondary Bootloader", prod.MCSBR_SECBOOT, mcu_type.STM32F105VC, 0x4000, 0x6FFF, prod.MCSBR_PRIBOOT);
        AddProduct("", "MCS-BRIDGE_REPEAT", prod.MCSBR_REPEAT, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSBR_SECBOOT);
        AddProduct("", "MCS-BRIDGE_ELBC", prod.MCSBR_ELBC, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSBR_SECBOOT);
        AddProduct("", "MCS-BRIDGE_TELECAN", prod.MCSBR_TELECAN100, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSBR_SECBOOT);
        AddProduct("", "MCS-BRIDGE_TELECAN125", prod.MCSBR_TELECAN125, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSBR_SECBOOT);
        AddProduct("", "IMS-BRIDGE_RADAR", prod.IMSBR_RADAR, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSBR_SECBOOT);
        AddProduct("", "MCS-BRIDGE_TELE_CANUSB", prod.MCSBR_TELECANUSB_APP, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSBR_SECBOOT);
        AddProduct("", "MCS-BRIDGE_USB2CAN", prod.MCSBR_USB_CAN_APP, mcu_type.STM32F105VC, 0x7000, 0x3DFFF, prod.MCSBR_SECBOOT);


        // The primary takes 0x0000–0x3FFF, the secondary 0xC000–0xFFFF, and the application
        // 0x10000–0xFFFFF; 0x4000–0xBFFF is left out of this chain.
        AddProduct("", "IMS-CDM Primary Bootloader", prod.IMS_CDM_PRIBOOT, mcu_type.STM32F405VG, 0x0000, 0x3FFF, prod.NONE);

        AddProduct("", "IMS-CDM Secondary Bootloader", prod.IMS_CDM_SECBOOT, mcu_type.STM32F405VG, 0xC000, 0xFFFF, prod.IMS_CDM_PRIBOOT);
        AddProduct("", "IMS-CDM", prod.IMS_CDM_APP, mcu_type.STM32F405VG, 0x00010000, 0xFFFFF, prod.IMS_CDM_SECBOOT);

        AddProduct("", "NORVENOR-EG2 Primary Bootloader", prod.EG2_PRIBOOT, mcu_type.STM32F429BG, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "NORVENOR-EG2 Secondary Bootloader", prod.EG2_SECBOOT, mcu_type.STM32F429BG, 0xC000, 0xFFFF, prod.EG2_PRIBOOT);
        AddProduct("", "NORVENOR-EG2", prod.EG2_APP, mcu_type.STM32F429BG, 0x00010000, 0x000FFFFF, prod.EG2_SECBOOT);

        AddProduct("", "NORVENOR-NX_1_2 Primary Bootloader", prod.NX_1_2_PRIBOOT, mcu_type.STM32F429BG, 0x0000, 0xBFFF, prod.NONE);
        AddProduct("", "NORVENOR-NX_1_2 Secondary Bootloader", prod.NX_1_2_SECBOOT, mcu_type.STM32F429BG, 0xC000, 0xFFFF, prod.NX_1_2_PRIBOOT);
        AddProduct("", "NORVENOR-NX_1_2", prod.NX_1_2_APP, mcu_type.STM32F429BG, 0x00010000, 0x000FFFFF, prod.NX_1_2_SECBOOT);

        //WEX300 CONTROLLER BOARD PRODUCTS
        AddProduct("", "WEX300-CTRL Primary Bootloader", prod.WEX300_CTRL_PRIBOOT, mcu_type.STM32F303CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "WEX300-CTRL Secondary Bootloader", prod.WEX300_CTRL_SECBOOT, mcu_type.STM32F303CB, 0x5000, 0x7FFF, prod.WEX300_CTRL_PRIBOOT);
        AddProduct("", "WEX300-CTRL", prod.WEX300_CTRL_APP, mcu_type.STM32F303CB, 0x8000, 0x1EFFF, prod.WEX300_CTRL_SECBOOT);

        AddProduct("", "WEX300-REL Bootloader", prod.WEX300_REL_PRIBOOT, mcu_type.STM32F042K6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "WEX300-REL", prod.WEX300_REL_APP, mcu_type.STM32F042K6, 0x3000, 0x7FFF, prod.WEX300_REL_PRIBOOT);

        // The only call that passes a baud argument. Every other row, including the application
        // this bootloader hosts on the next line, takes the 115200 default.
        AddProduct("", "WEX300-MTR Bootloader", prod.WEX300_MTR_PRIBOOT, mcu_type.STM32L010K8, 0x0000, 0x2FFF, prod.NONE, 38400);
        AddProduct("", "WEX300-MTR", prod.WEX300_MTR_APP, mcu_type.STM32L010K8, 0x3000, 0xBFFF, prod.WEX300_MTR_PRIBOOT);

        //WEDGE BOARD PRODUCTS
        AddProduct("", "WG-ET2 Primary Bootloader", prod.ETAP2_PRIBOOT, mcu_type.STM32F042K6, 0x0000, 0x3FFF, prod.NONE);
        // The application runs 0x4000–0x7BFF. FlashSize for mcu_type value 9 is 0x8000, so
        // 0x7C00–0x7FFF (1 KiB) lies outside it.
        AddProduct("", "WG_ET2", prod.ETAP2_APP, mcu_type.STM32F042K6, 0x4000, 0x7BFF, prod.ETAP2_PRIBOOT);

        AddProduct("", "MCS-P16 Primary Bootloader", prod.MCS_P16_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-P16 Secondary Bootloader", prod.MCS_P16_SECBOOT, mcu_type.STM32F103CB, 0x5000, 0x7FFF, prod.MCS_P16_PRIBOOT);
        AddProduct("", "MCS-P16", prod.MCS_P16_APP, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_P16_SECBOOT);

        AddProduct("", "MCS-P12 Primary Bootloader", prod.MCS_P12_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-P12 Secondary Bootloader", prod.MCS_P12_SECBOOT, mcu_type.STM32F103CB, 0x5000, 0x7FFF, prod.MCS_P12_PRIBOOT);
        AddProduct("", "MCS-P12", prod.MCS_P12, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCS_P12_SECBOOT);

        AddProduct("", "MCS-BR-MDT Primary Bootloader", prod.MCSBR_MDT_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "MCS-BR-MDT Secondary Bootloader", prod.MCSBR_MDT_SECBOOT, mcu_type.STM32F103CB, 0x5000, 0x7FFF, prod.MCSBR_MDT_PRIBOOT);
        AddProduct("", "MCS-BR-MDT", prod.MCSBR_MDT_APP, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCSBR_MDT_SECBOOT);
        AddProduct("", "MCS-BR-TELE232", prod.MCSBR_TELE232, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.MCSBR_MDT_SECBOOT);

        // A start of 0x00 is the same value as 0x0000. mcu_type value 5 has no case in FlashSize
        // or MCUFamily, so both return 0 for these two rows.
        AddProduct("", "CRANE-CTRL_BOOT", prod.CRANE_CTRL_BOOT, mcu_type.STM32F103RB, 0x00, 0x3FFF, prod.NONE);
        AddProduct("", "CRANE-CTRL", prod.CRANE_CTRL, mcu_type.STM32F103RB, 0x4000, 0x1EFFF, prod.CRANE_CTRL_BOOT);


        AddProduct("", "GAS1_BL", prod.GAS1_BL, mcu_type.STM32F103CB, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "GAS1", prod.GAS1, mcu_type.STM32F103CB, 0x8000, 0x1EFFF, prod.GAS1_BL);

        AddProduct("", "TCU101 BL", prod.TCU101_BL, mcu_type.STM32F103CB, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "TCU101", prod.TCU101, mcu_type.STM32F103CB, 0x4000, 0x1EFFF, prod.TCU101_BL);

        AddProduct("", "PHC-LAC-BOOT", prod.PHC_LAC_BOOT, mcu_type.STM32F050F6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "PHC-LAC", prod.PHC_LAC, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.PHC_LAC_BOOT);
        AddProduct("", "PHC-LAC-WALKAWAY", prod.PHC_LAC_WALKAWAY, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.PHC_LAC_BOOT);

        AddProduct("", "ETAP-BOOT", prod.ETAP_BOOT, mcu_type.STM32F050F6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "ETAP", prod.ETAP, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.ETAP_BOOT);

        AddProduct("", "ETAP-VALVE-BOOT", prod.ETAP_VALVE_BOOT, mcu_type.STM32F050F6, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "ETAP-VALVE", prod.ETAP_VALVE, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.ETAP_VALVE_BOOT);
        AddProduct("", "ETAP-VALVE-ETAP-PGM", prod.ETAP_VALVE_ETAP_PGM, mcu_type.STM32F050F6, 0x3000, 0x77FF, prod.ETAP_VALVE_BOOT);

        AddProduct("", "KLEERCTRL-BOOT", prod.KLEERCONTROL_BOOT, mcu_type.STM32F103CB, 0x0000, 0x8FFF, prod.NONE);
        AddProduct("", "KLEERCTRL", prod.KLEERCONTROL_APP, mcu_type.STM32F103CB, 0x9000, 0x1EFFF, prod.KLEERCONTROL_BOOT);

        AddProduct("", "IMS-GSM_PRIBOOT", prod.IMS_GSM_PRIBOOT, mcu_type.STM32F103VC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-GSM_SECBOOT", prod.IMS_GSM_SECBOOT, mcu_type.STM32F103VC, 0x8000, 0xEFFF, prod.IMS_GSM_PRIBOOT);
        AddProduct("", "IMS-GSM", prod.IMS_GSM, mcu_type.STM32F103VC, 0x0000F000, 0x3DFFF, prod.IMS_GSM_SECBOOT);

        AddProduct("", "IMS-VAM Bootloader", prod.IMS_VAM_PRIBOOT, mcu_type.STM32F103CB, 0x0000, 0x4FFF, prod.NONE);
        AddProduct("", "IMS-VAM", prod.IMS_VAM_APP, mcu_type.STM32F103CB, 0x5000, 0x1EFFF, prod.IMS_VAM_PRIBOOT);

        AddProduct("", "IMS-VUBB Bootloader", prod.IMS_VUBB_PRIBOOT, mcu_type.STM32L010K8, 0x0000, 0x3FFF, prod.NONE);
        AddProduct("", "IMS-VUBB", prod.IMS_VUBB_APP, mcu_type.STM32L010K8, 0x4000, 0xFFFF, prod.IMS_VUBB_PRIBOOT);

        AddProduct("", "IMS-LDU Primary Bootloader", prod.IMS_LDU_PRIBOOT, mcu_type.STM32L475RC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-LDU Secondary Bootloader", prod.IMS_LDU_SECBOOT, mcu_type.STM32L475RC, 0x8000,0xFFFF, prod.IMS_LDU_PRIBOOT);
        AddProduct("", "IMS-LDU", prod.IMS_LDU_APP, mcu_type.STM32L475RC, 0x00010000, 0x0003DFFF, prod.IMS_LDU_SECBOOT);
        AddProduct("", "IMS-LDU-AP", prod.IMS_LDU_AP_APP, mcu_type.STM32L475RC, 0x00010000, 0x0003DFFF, prod.IMS_LDU_SECBOOT);

        // Ten application ids are each registered twice, under this primary and under the one in
        // the next block. isValidBoot accepts either primary for them, and get_prod returns the
        // rows added here first.
        AddProduct("", "MCS-LPF8 Bootloader", prod.MCS_LPF8_PRIBOOT, mcu_type.STM32F071C8, 0x0000, 0x37FF, prod.NONE);
        AddProduct("", "MCS-LPF8-APP_0", prod.MCS_LPF8_APP0, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_1", prod.MCS_LPF8_APP1, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_2", prod.MCS_LPF8_APP2, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_3", prod.MCS_LPF8_APP3, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_4", prod.MCS_LPF8_APP4, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_5", prod.MCS_LPF8_APP5, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_6", prod.MCS_LPF8_APP6, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_7", prod.MCS_LPF8_APP7, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_8", prod.MCS_LPF8_APP8, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_9", prod.MCS_LPF8_APP9, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PRIBOOT);

        AddProduct("", "MCS-LPF8 PCB481 Bootloader", prod.MCS_LPF8_PCB481_PRIBOOT, mcu_type.STM32F071C8, 0x0000, 0x37FF, prod.NONE);
        AddProduct("", "MCS-LPF8-APP_0", prod.MCS_LPF8_APP0, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_1", prod.MCS_LPF8_APP1, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_2", prod.MCS_LPF8_APP2, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_3", prod.MCS_LPF8_APP3, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_4", prod.MCS_LPF8_APP4, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_5", prod.MCS_LPF8_APP5, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_6", prod.MCS_LPF8_APP6, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_7", prod.MCS_LPF8_APP7, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_8", prod.MCS_LPF8_APP8, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);
        AddProduct("", "MCS-LPF8-APP_9", prod.MCS_LPF8_APP9, mcu_type.STM32F071C8, 0x3800, 0xEFFF, prod.MCS_LPF8_PCB481_PRIBOOT);

        // A two-stage chain: applications at 0x3000–0xEFFF hosted directly by the primary at
        // 0x0000–0x2FFF.
        AddProduct("", "MCS-B5 Bootloader", prod.MCS_B5_PRIBOOT, mcu_type.STM32F072C8, 0x0000, 0x2FFF, prod.NONE);
        AddProduct("", "MCS-B5-SEC", prod.MCS_B5_APP0, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);
        AddProduct("", "MCS-B5-APP_1", prod.MCS_B5_APP1, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);
        AddProduct("", "MCS-B5-APP_2", prod.MCS_B5_APP2, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);
        AddProduct("", "MCS-B5-APP_3", prod.MCS_B5_APP3, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);
        AddProduct("", "MCS-B5-APP_4", prod.MCS_B5_APP4, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);
        AddProduct("", "MCS-B5-APP_5", prod.MCS_B5_APP5, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);
        AddProduct("", "MCS-B5-APP_6", prod.MCS_B5_APP6, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);
        AddProduct("", "MCS-B5-APP_7", prod.MCS_B5_APP7, mcu_type.STM32F072C8, 0x3000, 0xEFFF, prod.MCS_B5_PRIBOOT);


        // A 28 KiB primary at 0x0000–0x6FFF, a secondary at 0x7000–0xDFFF, and the application at
        // 0xE000–0x3EFFF (200,704 bytes).
        AddProduct("", "IMS-PPS3-PRWG Primary Bootloader", prod.IMS_PPS3_PRWG_PRIBOOT, mcu_type.STM32L475VC, 0x0000, 0x6FFF, prod.NONE);
        AddProduct("", "IMS-PPS3 Secondary Bootloader", prod.IMS_PPS3_SECBOOT, mcu_type.STM32L475VC, 0x7000, 0xDFFF, prod.IMS_PPS3_PRWG_PRIBOOT);
        AddProduct("", "IMS-PPS3-PRWG", prod.IMS_PPS3_PRWG_APP, mcu_type.STM32L475VC, 0x0000E000, 0x3EFFF, prod.IMS_PPS3_SECBOOT);

        AddProduct("", "IMS-PPS3-PRWL Primary Bootloader", prod.IMS_PPS3_PRWL_PRIBOOT, mcu_type.STM32L496VG, 0x0000, 0x6FFF, prod.NONE);
        AddProduct("", "IMS-PPS3-PRWL Secondary Bootloader", prod.IMS_PPS3_PRWL_SECBOOT, mcu_type.STM32L496VG, 0x7000, 0xDFFF, prod.IMS_PPS3_PRWL_PRIBOOT);
        AddProduct("", "IMS-PPS3-PRWL", prod.IMS_PPS3_PRWL_APP, mcu_type.STM32L496VG, 0x0000E000, 0x3EFFF, prod.IMS_PPS3_PRWL_SECBOOT);

        AddProduct("", "IMS-GDU_SPEED Primary Bootloader", prod.IMS_GDU_SPEED_PRIBOOT, mcu_type.STM32H743BI, 0x00000, 0x1FFFF, prod.NONE);
        AddProduct("", "IMS-GDU_SPEED Secondary Bootloader", prod.IMS_GDU_SPEED_SECBOOT, mcu_type.STM32H743BI, 0x20000, 0x3FFFF, prod.IMS_GDU_SPEED_PRIBOOT);
        AddProduct("", "IMS-GDU_SPEED", prod.IMS_GDU_SPEED_APP, mcu_type.STM32H743BI, 0x40000, 0x1FFFFF, prod.IMS_GDU_SPEED_SECBOOT);
       
        AddProduct("", "IMS-GDU Primary Bootloader", prod.IMS_GDU_PRIBOOT, mcu_type.STM32H743BI,   0x00000, 0x1FFFF, prod.NONE);
        AddProduct("", "IMS-GDU Secondary Bootloader", prod.IMS_GDU_SECBOOT, mcu_type.STM32H743BI, 0x20000, 0x3FFFF, prod.IMS_GDU_PRIBOOT);
        AddProduct("", "IMS-GDU", prod.IMS_GDU_APP, mcu_type.STM32H743BI,                          0x40000, 0x1FFFFF, prod.IMS_GDU_SECBOOT);
        AddProduct("", "IMS-GDU-TEST", prod.IMS_GDUTEST_APP, mcu_type.STM32H743BI, 0x40000, 0x1FFFFF, prod.IMS_GDU_SECBOOT);

        AddProduct("", "IMS-RCM2 Primary Bootloader", prod.IMS_RCM2_PRIBOOT, mcu_type.STM32L496VG, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-RCM2 Secondary Bootloader", prod.IMS_RCM2_SECBOOT, mcu_type.STM32L496VG, 0x8000, 0xFFFF, prod.IMS_RCM2_PRIBOOT);
        // The application ends at 0xFDFFF. FlashSize for mcu_type value 16 is 0x100000, leaving
        // 0xFE000–0xFFFFF (8 KiB) outside.
        AddProduct("", "IMS-RCM2", prod.IMS_RCM2_APP, mcu_type.STM32L496VG, 0x00010000, 0xFDFFF, prod.IMS_RCM2_SECBOOT);

        AddProduct("", "IMS-LDU2 Primary Bootloader", prod.IMS_LDU2_PRIBOOT, mcu_type.STM32L475RC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-LDU2 Secondary Bootloader", prod.IMS_LDU2_SECBOOT, mcu_type.STM32L475RC, 0x8000,0xFFFF, prod.IMS_LDU2_PRIBOOT);
        AddProduct("", "IMS-LDU2", prod.IMS_LDU2_APP, mcu_type.STM32L475RC, 0x00010000, 0x0003DFFF, prod.IMS_LDU2_SECBOOT);
        AddProduct("", "IMS-LDU2-AP", prod.IMS_LDU2_AP_APP, mcu_type.STM32L475RC, 0x00010000, 0x0003DFFF, prod.IMS_LDU2_SECBOOT);

        AddProduct("", "IMS-UPPS Primary Bootloader", prod.IMS_UPPS_PRIBOOT, mcu_type.STM32L475RC, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-UPPS Secondary Bootloader", prod.IMS_UPPS_SECBOOT, mcu_type.STM32L475RC, 0x8000,0xFFFF, prod.IMS_UPPS_PRIBOOT);
        AddProduct("", "IMS-UPPS", prod.IMS_UPPS_APP, mcu_type.STM32L475RC, 0x00010000, 0x0003EFFF, prod.IMS_UPPS_SECBOOT);

        // Customer 16 rows, with product bytes 0x01, 0x02 and 0x00 for the primary, the secondary
        // and the application.
        AddProduct("", "PAH-GDU-PRIBOOT_PCB00454", prod.PAH_GDU_PRIBOOT_00454, mcu_type.STM32H743BI,   0x00000, 0x1FFFF, prod.NONE);
        AddProduct("", "PAH-GDU-SECBOOT", prod.PAH_GDU_SECBOOT, mcu_type.STM32H743BI, 0x20000, 0x3FFFF, prod.PAH_GDU_PRIBOOT_00454);
        AddProduct("", "PAH-GDU", prod.PAH_GDU_APP, mcu_type.STM32H743BI,                          0x40000, 0x1FFFFF, prod.PAH_GDU_SECBOOT);

        AddProduct("", "IMS-RTD2 Primary Bootloader", prod.IMS_RTD2_PRIBOOT, mcu_type.STM32F205RG, 0x0000, 0x7FFF, prod.NONE);
        AddProduct("", "IMS-RTD2 Secondary Bootloader", prod.IMS_RTD2_SECBOOT, mcu_type.STM32F205RG, 0x8000,0xFFFF, prod.IMS_RTD2_PRIBOOT);
        AddProduct("", "IMS-RTD2", prod.IMS_RTD2_APP, mcu_type.STM32F205RG, 0x00010000, 0xFFFFF, prod.IMS_RTD2_SECBOOT);

        // Construction ends with INFO filled and KEYS still empty.
        return;
    }

    /// <summary>
    /// Fully adds an gallatro product to the product table.
    /// </summary>
    /// <param name="Description">Description of product / GALLATRO's name</param>
    /// <param name="Name">Filename/Sysinfo name</param>
    /// <param name="Product">Product ID (customer code in the high byte)</param>
    /// <param name="MCU">Micro controller unit (mcu_type enum)</param>
    /// <param name="Start">Where the application area begins in flash space</param>
    /// <param name="End">Where the application area ends in flash space</param>
    /// <param name="HostBoot">Bootloader that hosts this product</param>
    /// <param name="speed">Communications speed</param>
    private void AddProduct(string Description, string Name, prod Product, mcu_type MCU, uint Start, uint End, prod HostBoot, uint speed = 115200)
    {
        // Example: 0x0D07 >> 8 = 0x0D gives the customer byte, and 0x0D07 & 0x00FF = 0x07 gives
        // the product byte. A value below 0x100 gives customer 0.
        byte Cust = (byte)((ushort)Product >> 8);
        byte Prod = (byte)((ushort)Product & 0x00FF);
        // prod.NONE (0xFFFF) splits into 0xFF and 0xFF here, which is the pair that isValidBoot
        // finds no row for.
        byte HostCust = (byte)((ushort)HostBoot >> 8);
        byte HostProd = (byte)((ushort)HostBoot & 0x00FF);

        // NewRow creates a row with this table's columns. The row joins the table only at
        // Rows.Add, so an exception before that adds nothing.
        DataTable dt = GALLATROData.Tables["INFO"];
        DataRow dr = dt.NewRow();
        dr["CUST"] = Cust;
        dr["PROD"] = Prod;
        // The cast keeps all 16 bits to match the UInt16 column.
        dr["MHEID"] = (ushort)Product;
        // Every call in the constructor passes "", so LONGNAME equals FILENAME in every row built
        // there.
        if (Description == "")
        {
            dr["LONGNAME"] = Name;
        }
        else
        {
            dr["LONGNAME"] = Description;
        }
        dr["FILENAME"] = Name;
        // Stores the member name rather than its number; get_prod turns it back with
        // MCUFromString.
        dr["MCU"] = MCU.ToString();
        dr["START"] = Start;
        dr["END"] = End;


        dr["HOSTCUST"] = HostCust;
        dr["HOSTPROD"] = HostProd;
        // Boxed as uint to match the UInt32 column, which get_prod unboxes with (uint).
        dr["BAUD"] = (uint)speed;

        // There is no check for duplicates: adding a CUST/PROD pair again creates another row
        // rather than replacing the old one.
        dt.Rows.Add(dr);
    }

    /// <summary>
    /// you can (re)add a key and replace existing ones
    /// </summary>
    /// <param name="CustomerCode"></param>
    /// <param name="prod"></param>
    /// <param name="new_key"></param>
    public void add_key(cust CustomerCode, byte prod, byte[] new_key)
    {
        // Replaces rather than appends. Rows for the pair are removed before the new row is added,
        // so after this call KEYS holds at most one row for that pair.
        DataTable tb = GALLATROData.Tables["KEYS"];
        // The filter is built from numbers; for customer 15 and product 1 it reads "CUST=15 AND
        // PROD=1". The byte cast makes the customer appear as its number rather than its member
        // name.
        string criteria = "CUST=" + ((byte)CustomerCode) + " AND PROD=" + prod;
        foreach (DataRow dr in tb.Select(criteria))
        {
            // Delete only marks the row as deleted; it stays in Rows until changes are accepted.
            dr.Delete();
        }
        // Accepting here physically removes the marked rows before the new one is added, so the
        // table holds only one row for the pair.
        tb.AcceptChanges();
        DataRow row = tb.NewRow();
        row["CUST"] = (byte)CustomerCode;
        row["PROD"] = prod;
        row["KEY"] = new_key;
        tb.Rows.Add(row);
        // Leaves the new row Unchanged, so the table has no pending changes after each call.
        tb.AcceptChanges();
    }
    /// <summary>
    /// Accepts a full prod id and splits it into customer and product.
    /// </summary>
    public void add_key(prod ProductCode, byte[] new_key)
    {
        ushort fullprod = (ushort)ProductCode;
        // Example: 0x0F01 becomes customer 15 and product 0x01. A high byte above 16 still casts
        // to cust; it becomes an unnamed value that is stored as its number.
        add_key((cust)(fullprod >> 8), (byte)fullprod, new_key);
    }

    /// <summary>
    /// This returns the name of the customer in the format of cust code enum
    /// </summary>
    /// <param name="CustCode"></param>
    /// <returns></returns>

    public string get_cust_string(byte CustCode)
    {
        // For a byte with no matching member, such as 200, the enum's ToString returns the digits
        // "200".
        return ((cust)CustCode).ToString();
    }

    public product_info get_prod(prod Product)
    {
        // Splits the id the same way AddProduct does, so the filter matches the stored bytes.
        byte cu = (byte)((ushort)Product >> 8);
        byte pr = (byte)((ushort)Product & 0x00FF);
        return get_prod(cu, pr);
    }

    /// <summary>
    /// Gets Product info given product id and customer code
    /// </summary>
    /// <param name="cust_value"></param>
    /// <param name="prod_value"></param>
    /// <returns></returns>

    public product_info get_prod(byte cust_value, byte prod_value)
    {
        // Filled only when a row matches; otherwise it is dropped and null is returned, so callers
        // must check for null.
        var x = new product_info();

        DataTable dt = GALLATROData.Tables["INFO"];
        // The same filter string selects both the INFO row and the KEYS row, because both tables
        // use the CUST/PROD column names.
        string criteria = "CUST=" + cust_value + " AND PROD=" + prod_value;
        DataRow[] row = dt.Select(criteria);


        // When a pair has several rows, only row[0] is used. With no primary key, Select returns
        // rows in the order they were added, so the host fields come from the pair's first
        // registration in the constructor.
        if (row.Length > 0)
        {
            x.Description = row[0]["LONGNAME"].ToString();
            x.Name = row[0]["FILENAME"].ToString();
            // Turns the stored member name back into mcu_type; any text that is not a member name
            // gives INVALID.
            x.MCU = MCUFromString(row[0]["MCU"].ToString());
            // These unboxing casts need the exact column types: Byte for the code columns and
            // UInt32 for START, END and BAUD.
            x.Prod = (byte)row[0]["PROD"];
            x.Cust = (byte)row[0]["CUST"];
            x.HostProd = (byte)row[0]["HOSTPROD"];
            x.HostCust = (byte)row[0]["HOSTCUST"];
            x.Start = (uint)row[0]["START"];
            x.End = (uint)row[0]["END"];

            x.baud = (uint)row[0]["BAUD"];
            //Keys table isnt present in all prods - works with default unlock
            DataRow[] krow = GALLATROData.Tables["KEYS"].Select(criteria);

            // Key stays null when add_key has not stored a key for this pair.
            if (krow.Length > 0)
            {
                x.Key = (byte[])krow[0]["KEY"];
            }
            return x;
        }
        // No INFO row for the pair.
        return null;
    }

    /// <summary>
    /// Checks whether the application's host chain reaches the given primary bootloader, going up
    /// at most two levels. Example: application 0x0D07 has host 0x0D09, which starts at 0x5000, not
    /// 0. The host of 0x0D09 is 0x0D08, which starts at 0x0000. So target (0x0D, 0x08) returns
    /// true.
    /// </summary>
    public bool isValidBoot(byte AppCust, byte AppProd, byte targetBootCust, byte targetBootProd)
    {
        DataTable dt = GALLATROData.Tables["INFO"];
        string criteria = "CUST=" + AppCust + " AND PROD=" + AppProd;
        // Every row for the application is checked, one per registered host, so an image
        // registered under several bootloaders passes with any of them.
        DataRow[] row = dt.Select(criteria);

        if (row.Length > 0)
        {
            foreach (DataRow boot in row)
            {
                // The host of a primary bootloader is 0xFF/0xFF, which matches no row. An
                // application id that is itself a primary bootloader therefore returns false.
                byte hp = (byte)boot["HOSTPROD"];
                byte hc = (byte)boot["HOSTCUST"];
                string bcriteria = "CUST=" + hc + " AND PROD=" + hp;
                foreach (DataRow bootinfo in dt.Select(bcriteria))
                {
                    // A host at 0x0000 ends the walk for this branch. If it is not the target,
                    // this branch does not go further up.
                    if ((uint)bootinfo["START"] == 0x0000) //if boot is 0x0000, then this must be a primary chain.
                    {
                        if ((byte)bootinfo["PROD"] == targetBootProd && (byte)bootinfo["CUST"] == targetBootCust)
                        {//hooray, good boot
                            return true;
                        }
                    }
                    else
                    {
                        // A host that does not start at 0 is treated as a secondary, and its own
                        // host is looked up.
                        byte hp2 = (byte)bootinfo["HOSTPROD"];
                        byte hc2 = (byte)bootinfo["HOSTCUST"];
                        string bcriteria2 = "CUST=" + hc2 + " AND PROD=" + hp2;
                        foreach (DataRow boot2 in dt.Select(bcriteria2))
                        {
                            // Only rows at 0x0000 are compared at this second level. A chain that
                            // needs a third step is not followed.
                            if ((uint)boot2["START"] == 0x0000) //if boot is 0x0000, then this must be a primary chain.
                            {
                                if ((byte)boot2["PROD"] == targetBootProd && (byte)boot2["CUST"] == targetBootCust)
                                {//hooray, good boot
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Reached when no branch reached the target. This includes a target that is a secondary
        // bootloader or an application, since only rows starting at 0x0000 are ever compared.
        return false;
    }

    /// <summary>
    /// Writes only the INFO table, not KEYS, to the given path through DataTable.WriteXml.
    /// </summary>
    public void export_configs(string FileName)
    {
        try
        {
            // Any exception, such as a bad path or denied access, is caught and dropped, so the
            // caller cannot tell whether the file was written.
            GALLATROData.Tables["INFO"].WriteXml(FileName);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// extracts the ID from compiled sysinfo
    /// </summary>
    /// <param name="data"></param>
    /// <param name="Offset"></param>
    /// <param name="ver"></param>
    /// <param name="app_cust_code"></param>
    /// <param name="app_prod_code"></param>
    static public void get_id_from_sysinfo(byte[] data, Int32 Offset, out byte ver, out byte app_cust_code, out byte app_prod_code)
    {
        // 0xFF is what the out parameters hold for any version without a case, such as 0, 2 or 8.
        app_cust_code = 0xff;
        app_prod_code = 0xff;
        // The version is read at Offset + 0x08, the same position in every layout. There is no
        // length check, so an Offset too close to the end of data throws IndexOutOfRangeException.
        ver = data[Offset + s3_sys_ver];

        switch (ver)
        {
            // For version 1, the codes come from the application fields at Offset + 0x80 and 0x81,
            // not from the header block.
            case 1:
                app_cust_code = data[Offset + aib_gallatro_client_code];
                app_prod_code = data[Offset + aib_gallatro_product_code];
                break;
            // Versions 3 and 4 share the s3 layout.
            case 3:
            case 4:
                app_cust_code = data[Offset + s3_app_client_code];
                app_prod_code = data[Offset + s3_app_product_code];
                break;
            case 5:
                app_cust_code = data[Offset + s5_app_client_code];
                app_prod_code = data[Offset + s5_app_product_code];
                break;
            case 6:
                app_cust_code = data[Offset + s6_app_client_code];
                app_prod_code = data[Offset + s6_app_product_code];
                break;
            // Layouts 3 to 7 all keep the codes at 0x09 and 0x0A, so these branches read the same
            // two bytes. Example: bytes 07 0D 07 at Offset + 0x08..0x0A give version 7, customer
            // 0x0D and product 0x07, which get_prod can look up.
            case 7:
                app_cust_code = data[Offset + s7_app_client_code];
                app_prod_code = data[Offset + s7_app_product_code];
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// What bi_from_sysinfo and sec_bi_from_sysinfo return: the firmware version bytes, the time
    /// and date text, the layout version and, for layout 7 only, the application end address.
    /// </summary>
    public class build_info
    {
        public byte VerMajor, VerMinor;
        public string Time, Date;
        public byte InfoVer;
        /// <summary>
        /// Stays 0 unless the block uses layout 7. InfoVer is set only by bi_from_sysinfo;
        /// sec_bi_from_sysinfo leaves it 0.
        /// </summary>
        public UInt32 End;

        /// <summary>
        /// InfoVer and End are not set here, so as fields they start at 0.
        /// </summary>
        public build_info()
        {
            VerMajor = 0x00;
            VerMinor = 0x00;
            Time = "";
            Date = "";
        }

        public string Ver
        {
            get
            {
                // Example: major 1 and minor 19 give "1V19".
                return VerMajor.ToString() + "V" + VerMinor.ToString();
            }
        }

        public string timename
        {
            get
            {
                try
                {
                    // Removes the two separators: "09:57:50" becomes "0957:50" and then "095750".
                    // Time needs at least 6 characters; the default "" makes Remove throw, and the
                    // catch returns "error".
                    return Time.Remove(2, 1).Remove(4, 1);
                }
                catch
                {
                    return "error";
                }
            }


        }

        public string datename
        {
            get
            {
                try
                {
                    // Upper-casing first makes the month part capitals, for example "Mar  3 2015"
                    // becomes "MAR  3 2015".
                    String id = Date.ToUpper();
                    // Takes day, month, then year: (4,2) gives " 3", (0,3) gives "MAR" and (7,4)
                    // gives "2015", joined as " 3MAR2015". A date shorter than 11 characters
                    // throws, and the catch returns "error".
                    id = id.Substring(4, 2) + id.Substring(0, 3) + id.Substring(7, 4);
                    // A one-digit day leaves a leading space, which is dropped: " 3MAR2015"
                    // becomes "3MAR2015", while "Mar 13 2015" gives "13MAR2015" unchanged.
                    if (id[0] == ' ') id = id.Remove(0, 1);
                    return id;

                }
                catch
                {
                    return "error";
                }
            }
        }
    }

    ///<summary >
    ///This function extracts the important sysinfo infomation from within the flash data
    ///that is read from the micrcontroller
    ///</summary>
    static public build_info bi_from_sysinfo(byte[] data, Int32 Offset)
    {
        // Fields keep the defaults (version 0.0, empty time and date) for any version without a
        // case. InfoVer is still set, so a caller can see which version was found.
        build_info temp = new build_info();

        // s6_sys_ver is 0x08, the same position as in the other layouts, so the constant chosen
        // here does not change which byte is read.
        byte ver = data[Offset + s6_sys_ver];
        temp.InfoVer = ver;

        switch (ver)
        {
            case 1:
                temp.VerMajor = data[Offset + aib_firmware_version_major];
                temp.VerMinor = data[Offset + aib_firmware_version_minor];
                // For version 1, the time comes from 0x84 (8 bytes) and the date from 0x8C (11
                // bytes) past Offset.
                temp.Time = get_sysinfo_string(Offset + aib_time, 8, data);
                temp.Date = get_sysinfo_string(Offset + aib_date, 11, data);
                break;
            case 3:
            case 4:
                temp.VerMajor = data[Offset + s3_ver_major];
                temp.VerMinor = data[Offset + s3_ver_minor];
                temp.Time = get_sysinfo_string(Offset + s3_time, 8, data);
                temp.Date = get_sysinfo_string(Offset + s3_date, 11, data);
                break;
            case 5:
                temp.VerMajor = data[Offset + s5_ver_major];
                temp.VerMinor = data[Offset + s5_ver_minor];
                temp.Time = get_sysinfo_string(Offset + s5_time, 8, data);
                temp.Date = get_sysinfo_string(Offset + s5_date, 11, data);
                // Bit 0 clear shows the optimisation warning, and bit 1 set shows the debug
                // warning. Flags 0x01 show neither, 0x00 only the first, 0x02 both and 0x03 only
                // the second. MessageBox.Show is modal and blocks until closed, so this method
                // needs a thread that can show WPF dialogs.
                byte cpilflags = data[Offset + s5_flags];
                if ((cpilflags & 0x01) == 0)
                {
                    MessageBox.Show("Warning: Compiler Optmization Not Enabled", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                if ((cpilflags & 0x02) > 0)
                {
                    MessageBox.Show("DEBUG WARNING", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                break;
            case 6:
                temp.VerMajor = data[Offset + s6_ver_major];
                temp.VerMinor = data[Offset + s6_ver_minor];
                temp.Time = get_sysinfo_string(Offset + s6_time, 8, data);
                temp.Date = get_sysinfo_string(Offset + s6_date, 11, data);
                byte cpilflags6 = data[Offset + s6_flags];
                if ((cpilflags6 & 0x01) == 0)
                {
                    MessageBox.Show("Warning: Compiler Optmization Not Enabled", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                if ((cpilflags6 & 0x02) > 0)
                {
                    MessageBox.Show("DEBUG WARNING", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                break;
            case 7:
                temp.VerMajor = data[Offset + s7_ver_major];
                temp.VerMinor = data[Offset + s7_ver_minor];
                temp.Time = get_sysinfo_string(Offset + s7_time, 8, data);
                temp.Date = get_sysinfo_string(Offset + s7_date, 11, data);
                // Assembles the end address little-endian from 0x27 to 0x2A. Bytes FF EF 01 08
                // give 0x0801EFFF.
                temp.End = (UInt32)(data[Offset + s7_app_end_0] | (UInt32)(data[Offset + s7_app_end_1] << 8) |
                     (UInt32)(data[Offset + s7_app_end_2] << 16) | (UInt32)(data[Offset + s7_app_end_3] << 24));
                // Clears the top byte, so 0x0801EFFF becomes 0x0001EFFF; End is never above
                // 0x00FFFFFF.
                temp.End &= 0x00FFFFFF;
                byte cpilflags7 = data[Offset + s7_flags];
                if ((cpilflags7 & 0x01) == 0)
                {
                    MessageBox.Show("Warning: Compiler Optmization Not Enabled", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

                }
                if ((cpilflags7 & 0x02) > 0)
                {
                    MessageBox.Show("DEBUG WARNING", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                break;
            // Unknown versions leave the defaults described above.
            default:
                break;
        }

        return temp;
    }

    /// <summary>
    /// Reads only the b1 layout. For any version other than 1 it returns the defaults, and it never
    /// sets InfoVer or End.
    /// </summary>
    static public build_info sec_bi_from_sysinfo(byte[] data, Int32 Offset)
    {
        build_info temp = new build_info();
        // Same byte as in bi_from_sysinfo: s6_sys_ver is 0x08, which is also b1_sys_ver.
        byte ver = data[Offset + s6_sys_ver];
        switch (ver)
        {
            case 1:
                temp.VerMajor = data[Offset + b1_ver_major];
                temp.VerMinor = data[Offset + b1_ver_minor];
                temp.Time = get_sysinfo_string(Offset + b1_time, 8, data);
                temp.Date = get_sysinfo_string(Offset + b1_date, 11, data);
                // Flags sit at 0x20 in this layout and are tested with the same two bits and
                // dialogs as in bi_from_sysinfo.
                byte cpilflags = data[Offset + b1_flags];
                if ((cpilflags & 0x01) == 0)
                {
                    MessageBox.Show("Warning: Compiler Optmization Not Enabled", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                if ((cpilflags & 0x02) > 0)
                {
                    MessageBox.Show("DEBUG WARNING", "Compilation Warning", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                break;
        }

        return temp;
    }

    /// <summary>
    /// Returns the first index where eight bytes of flashdata equal MagicNumber[0..7]. The sysinfo
    /// tables put an 8-byte search area at 0x00–0x07, right before the version byte at 0x08.
    /// </summary>
    public static int LocateMagicNum(byte[] flashdata, byte[] MagicNumber)
    {
        // When flashdata is shorter than 8 bytes, Length - 8 is negative. The uint/int comparison
        // is done in long, so the loop runs zero times and -1 comes back without an exception.
        int offset = -1;
        // The last start tried is 8 bytes before the end, so that the 8-byte comparison stays
        // inside the array. Setting i to Length exits the loop at the first match. The result is
        // -1 when no match is found. MagicNumber must have at least 8 bytes.
        for (UInt32 i = 0; i <= flashdata.Length - 8; i++)
        {
            // Only elements 0 to 7 of MagicNumber are compared; any further elements are ignored.
            // Example: a match starting at byte 0x100 returns 256.
            if (flashdata[0 + i] == MagicNumber[0] &&
                    flashdata[1 + i] == MagicNumber[1] &&
                    flashdata[2 + i] == MagicNumber[2] &&
                    flashdata[3 + i] == MagicNumber[3] &&
                    flashdata[4 + i] == MagicNumber[4] &&
                    flashdata[5 + i] == MagicNumber[5] &&
                    flashdata[6 + i] == MagicNumber[6] &&
                    flashdata[7 + i] == MagicNumber[7])
            {
                offset = (int)i;
                i = (UInt32)flashdata.Length;
            }
        }
        return offset;
    }

    /// <summary>
    /// Makes one char per byte by a direct cast. A 0x00 byte becomes '\0' inside the string instead
    /// of ending it. length is a Byte, so at most 255 characters. pos + length beyond the array
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static string get_sysinfo_string(Int32 pos, Byte length, byte[] flashdata)
    {
        string temp = "";
        for (byte i = 0; i < length; i++)
        {
            // Repeated concatenation; the callers in this class pass lengths of only 8 and 11.
            temp += ((char)flashdata[pos + i]);
        }
        return temp;
    }

    /// <summary>
    /// Reads four bytes big-endian, unlike the little-endian end address that bi_from_sysinfo
    /// builds for layout 7.
    /// </summary>
    public static UInt32 get_u32(Int32 pos, byte[] flashdata)
    {
        UInt32 temp = 0;
        for (byte i = 0; i < 4; i++)
        {
            // Each step shifts earlier bytes up by 8 bits. 00 01 EF FF gives 0x00, then 0x01, then
            // 0x01EF, then 0x0001EFFF. Four steps fill exactly 32 bits, so no byte is lost.
            temp <<= 8;
            temp += (UInt32)flashdata[pos + i];
        }
        return temp;
    }

    /// <summary>
    /// get_prod fills one of these from a single INFO row and its optional key. An instance that is
    /// never filled reports MCU INVALID, so FlashSize and MCUFamily both return 0 for it.
    /// </summary>
    public class product_info
    {
        public string Description;
        public string Name;
        public byte Prod;
        public byte Cust;
        /// <summary>
        /// Stays null unless add_key stored a key for the pair before get_prod was called.
        /// </summary>
        public byte[] Key;
        public mcu_type MCU;
        public uint Start;
        public uint End;
        public byte HostProd, HostCust;
        /// <summary>
        /// The default below equals AddProduct's default speed, so an unfilled instance reports the
        /// same rate as most rows.
        /// </summary>
        public uint baud;
        public product_info()
        {
            Description = "";
            Name = "";
            Prod = 0x00;
            Cust = 0x00;
            HostProd = 0x00;
            HostCust = 0x00;
            Key = null;
            MCU = mcu_type.INVALID;
            Start = 0x00;
            End = 0x00;
            baud = 115200;
        }

        /// <summary>
        /// Flash size in bytes for the MCU field; for example, mcu_type value 1 gives 0x40000 (256
        /// KiB). Values 5, 10 and INVALID have no case and give 0, so check for 0 before using this
        /// as a limit.
        /// </summary>
        public uint FlashSize
        {
            get
            {
                switch (MCU)
                {
                    case mcu_type.STM32F405VG: return 0x100000;
                    case mcu_type.STM32F429BG: return 0x100000;
                    case mcu_type.STM32F767BG: return 0x100000;
                    case mcu_type.STM32F105VC: return 0x40000;
                    case mcu_type.STM32F103CB: return 0x20000;
                    case mcu_type.STM32F303CB: return 0x20000;
                    case mcu_type.STM32F103VE: return 0x80000;
                    case mcu_type.STM32F103VC: return 0x40000;
                    case mcu_type.STM32F050F6: return 0x8000;
                    case mcu_type.STM32L010K8: return 0x10000;
                    case mcu_type.STM32L475RC: return 0x40000;
                    case mcu_type.STM32F071C8: return 0x10000;
                    case mcu_type.STM32L475VC: return 0x40000;
                    case mcu_type.STM32F496VG: return 0x100000;
                    case mcu_type.STM32L496VG: return 0x100000;
                    case mcu_type.STM32L433RB: return 0x20000;
                    case mcu_type.STM32H723ZE: return 0x80000;
                    case mcu_type.STM32G030C6: return 0x08000;
                    case mcu_type.STM32H743BI: return 0x200000;
                    case mcu_type.STM32F072C8: return 0x10000;
                    case mcu_type.STM32F042K6: return 0x8000;
                    case mcu_type.STM32F205RG: return 0x100000;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// The same table as FlashSize, keyed by the argument instead of the MCU field. Adding an
        /// mcu_type member means editing both switches.
        /// </summary>
        public uint getFlashSize(mcu_type mc)
        {
            switch (mc)
            {
                case mcu_type.STM32F405VG: return 0x100000;
                case mcu_type.STM32F429BG: return 0x100000;
                case mcu_type.STM32F767BG: return 0x100000;
                case mcu_type.STM32F105VC: return 0x40000;
                case mcu_type.STM32F103CB: return 0x20000;
                case mcu_type.STM32F303CB: return 0x20000;
                case mcu_type.STM32F103VE: return 0x80000;
                case mcu_type.STM32F103VC: return 0x40000;
                case mcu_type.STM32F050F6: return 0x8000;
                case mcu_type.STM32L010K8: return 0x10000;
                case mcu_type.STM32L475RC: return 0x40000;
                case mcu_type.STM32F071C8: return 0x10000;
                case mcu_type.STM32L475VC: return 0x40000;
                case mcu_type.STM32F496VG: return 0x100000;
                case mcu_type.STM32L496VG: return 0x100000;
                case mcu_type.STM32L433RB: return 0x20000;
                case mcu_type.STM32H723ZE: return 0x80000;
                case mcu_type.STM32G030C6: return 0x08000;
                case mcu_type.STM32H743BI: return 0x200000;
                case mcu_type.STM32F072C8: return 0x10000;
                case mcu_type.STM32F042K6: return 0x8000;
                case mcu_type.STM32F205RG: return 0x100000;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns a 16-bit code for the MCU field. Several listed members return 0x0000
        /// explicitly, and members without a case (values 5, 9, 10, 17, 18, 19 and INVALID) also
        /// fall to 0, so 0 cannot tell the two apart.
        /// </summary>
        public UInt16 MCUFamily
        {
            get
            {
                switch (MCU)
                {
                    case mcu_type.STM32F405VG: return 0x0000;
                    case mcu_type.STM32F429BG: return 0x0419;
                    case mcu_type.STM32F767BG: return 0x0451;
                    case mcu_type.STM32F105VC: return 0x0418;
                    case mcu_type.STM32F103CB: return 0x0410;
                    case mcu_type.STM32F303CB: return 0x0422;
                    case mcu_type.STM32F103VE: return 0x0000;
                    case mcu_type.STM32F103VC: return 0x0000;
                    case mcu_type.STM32F050F6: return 0x0444;
                    case mcu_type.STM32L010K8: return 0x0000;
                    case mcu_type.STM32L475RC: return 0x0000;
                    case mcu_type.STM32F071C8: return 0x0000;
                    case mcu_type.STM32L475VC: return 0x0000;
                    case mcu_type.STM32F496VG: return 0x0000;
                    case mcu_type.STM32L496VG: return 0x0000;
                    case mcu_type.STM32H743BI: return 0x0450;
                    case mcu_type.STM32F072C8: return 0x0448;
                    case mcu_type.STM32F205RG: return 0x0411;
                    default: return 0x0000;
                }
            }
        }

        /// <summary>
        /// The same table as MCUFamily, keyed by the argument. The parameter named MCU hides the
        /// field of the same name, so the switch uses the argument; both switches have to be edited
        /// together.
        /// </summary>
        public UInt16 getMCUFamily(mcu_type MCU)
        {
            switch (MCU)
            {
                case mcu_type.STM32F405VG: return 0x0000;
                case mcu_type.STM32F429BG: return 0x0419;
                case mcu_type.STM32F767BG: return 0x0451;
                case mcu_type.STM32F105VC: return 0x0418;
                case mcu_type.STM32F103CB: return 0x0410;
                case mcu_type.STM32F303CB: return 0x0422;
                case mcu_type.STM32F103VE: return 0x0000;
                case mcu_type.STM32F103VC: return 0x0000;
                case mcu_type.STM32F050F6: return 0x0444;
                case mcu_type.STM32L010K8: return 0x0000;
                case mcu_type.STM32L475RC: return 0x0000;
                case mcu_type.STM32F071C8: return 0x0000;
                case mcu_type.STM32L475VC: return 0x0000;
                case mcu_type.STM32F496VG: return 0x0000;
                case mcu_type.STM32L496VG: return 0x0000;
                case mcu_type.STM32H743BI: return 0x0450;
                case mcu_type.STM32F072C8: return 0x0448;
                case mcu_type.STM32F205RG: return 0x0411;
                default: return 0x0000;
            }
        }
    }

}
