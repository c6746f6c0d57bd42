/*
 * Static read-only identifiers for the SoftMotion device editor: integer codes for drive and
 * encoder device types, unsigned parameter keys and address bases for CAN, EtherCAT and Sercos III
 * devices, string names of parameter sub-entries, and the plug-in GUID. Every field is static
 * readonly rather than const, so its value is set during type initialization and can't serve as a
 * case label or an attribute argument. If computing any initializer throws, every later access to
 * the class fails with a TypeInitializationException.
 */
using System;
using System.Reflection;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  public static class SMConstants
  {
    // Soft Motion Generic Driver
    public static readonly int SM_DRIVE_GENERAL = 0x0400;
    // Soft Motion Pos. Drive
    public static readonly int SM_DRIVE_POSCONTROL = 0x0401;
    // Soft Motion Drive CAN
    public static readonly int SM_DRIVE_CAN = 0x0402;
    // Soft Motion Drive Ethercat
    public static readonly int SM_DRIVE_ETHERCAT = 0x0403;
    // Soft Motion Specific Device
    public static readonly int SM_DRIVE_SPECIFIC = 0x0405;
    // Soft Motion Drive SERCOSIII
    public static readonly int SM_DRIVE_SERCOSIII = 0x0406;
    // Soft Motion Encoder
    public static readonly int SM_ENCODER = 0x0480;
    // Soft Motion Fix Encoder
    public static readonly int SM_ENCODER_FIX = 0x0481;
    // Soft Motion Encoder CAN
    public static readonly int SM_ENCODER_CAN = 0x0482;
    // Soft Motion Encoder Ethercat
    public static readonly int SM_ENCODER_ETHERCAT = 0x0483;
    // SoftMotion Logic Drive CAN
    public static readonly int SML_DRIVE_CAN = 0x04A0;
    // SoftMotion Logic Drive EtherCAT
    public static readonly int SML_DRIVE_ETHERCAT = 0x04A1;
    // SoftMotion Logic Drive
    public static readonly int SM_DRIVE_LOGIC = 0x04E0;
    // SoftMotion Logic Drive CiA402 Generic
    public static readonly int SML_DRIVE_CiA402_GENERIC = 0x04FE;
    // SoftMotion Drive CiA402 Generic
    public static readonly int SM_DRIVE_CiA402_GENERIC = 0x04FF;
    // SoftMotion Drive SoE Generic
    public static readonly int SM_DRIVE_SOE_GENERIC = 0x04FF;

    // CAN
    public static readonly uint CAN_REMOTE_DEVICE = 0x012;

    // CAN Parameter and PDOs
    public static readonly string CAN_PARAMETER_ENTRY_INDEX = "Index";
    /// <summary>
    /// CAN and EtherCAT entries use the same strings for their index and subindex names (compare
    /// ETC_PARAMETER_ENTRY_INDEX and ETC_PARAMETER_ENTRY_SUBINDEX).
    /// </summary>
    public static readonly string CAN_PARAMETER_ENTRY_SUBINDEX = "SubIndex";
    /// <summary>
    /// The receive and transmit mapping bases differ by 0x400000, while only one pair of step sizes
    /// is defined: 0x10 per parameter and 0x1000 per PDO.
    /// </summary>
    public static readonly uint CAN_PDORECEIVE_MAPPING_START_ADDRESS = 0x11600010;
    public static readonly uint CAN_PDOTRANSMIT_MAPPING_START_ADDRESS = 0x11A00010;
    public static readonly uint CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM = 0x10;
    public static readonly uint CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO = 0x1000;
    // must be same as in CanDrvV2Preset.h
    public static readonly uint CAN_PARAMETER_LOGICAL_PROFILES = 0x0022;
    
		// Ethercat
		public static readonly uint ETC_SLAVE_TYPE = 0x41;
		public static readonly uint ETC_SLAVE_MODULE_TYPE = 0x44;
		/// <summary>
		/// Each transmit base lies 0x50000 above its receive counterpart, both for the entry bases
		/// and for the info-entry bases.
		/// </summary>
		public static readonly uint ETC_RXPDO_ENTRIES = 0x70000000;
		public static readonly uint ETC_TXPDO_ENTRIES = 0x70050000;
		public static readonly uint ETC_RXPDO_INFOENTRIES = 0x70100000;
		public static readonly uint ETC_TXPDO_INFOENTRIES = 0x70150000;
    /// <summary>
    /// This step uses the ETX prefix, unlike the ETC prefix of its neighbours, and must be
    /// referenced with that spelling.
    /// </summary>
    public static readonly uint ETX_RXPDO_INCREMENT = 0x100;

    // Ethercat Mapping table
    public static readonly uint ETC_MAPNUMBEROFOUTPUTS = 0x1000000;
		/// <summary>
		/// In each direction the list key is one above its count key, so the count key and the
		/// first entry key are adjacent.
		/// </summary>
		public static readonly uint ETC_OUT = 0x1000001;
		public static readonly uint ETC_MAPNUMBEROFINPUTS = 0x2000000;
		public static readonly uint ETC_INP = 0x2000001;

    // Ethercat PDO and Enties
    public static readonly string ETC_PARAMETER_PDO_NUMBEROFENTRIES = "NumberofEntries";
    public static readonly string ETC_PARAMETER_PDO_SM = "Sm";
    public static readonly string ETC_PARAMETER_ENTRY_INDEX = "Index";
    public static readonly string ETC_PARAMETER_ENTRY_SUBINDEX = "SubIndex";
    public static readonly string ETC_PARAMETER_ENTRY_SIZE = "Size";
    public static readonly uint ETC_PARAMETER_MAILBOXCAPABILITIES = 0x30000140;
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_HAS_COE = "HasCoE";
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_HAS_SOE = "HasSoE";
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_HAS_AOE = "HasAoE";
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_HAS_EOE = "HasEoE";
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_HAS_FOE = "HasFoE";
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_HAS_VOE = "HasVoE";
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_NBR_CHANNELS = "NbrChannels";
    public static readonly string ETC_PARAMETER_MAILBOXCAPABILITIES_NBR_PROFILES = "Profiles";

		// SercosIII
		public static readonly uint sIII_DEVICE_TYPE = 0x47;
		public static readonly uint sIII_MODULE_TYPE = 0x48;

    // SercosIII Mapping table
		public static readonly uint sIII_MAPNUMBEROFOUTPUTS = 0x1000000;
		public static readonly uint sIII_OUT = 0x1000001;
		public static readonly uint sIII_MAPNUMBEROFINPUTS = 0x2000000;
		public static readonly uint sIII_INP = 0x2000001;

		/// <summary>
		/// The first function-group key is one above the count key, the same layout as the mapping
		/// tables.
		/// </summary>
		public static readonly uint sIII_NUMBEROFFUNCTIONGROUP = 0x10050;
		public static readonly uint sIII_FIRSTFUNCTIONGROUP = 0x10051;
		public static readonly string sIII_IDN = "IDN";
		public static readonly string sIII_INCHANNELWIDTH = "INCHANNELWIDTH";
    public static readonly string sIII_OUTCHANNELWIDTH = "OUTCHANNELWIDTH";

    public static readonly string HIDDENONLINECONFIGAPPLICATION = "HiddenOnlineConfigModeApp";

    /// <summary>
    /// Read from the executing assembly's plug-in attribute when the class is first initialized,
    /// then kept for the life of the process.
    /// </summary>
    public static readonly Guid PLUGIN_GUID = Core.Components.PlugInGuidAttribute.FromAssembly(Assembly.GetExecutingAssembly()).Guid;
  }
}
