/*
 * Defines the struct layouts that NativeMethods exchanges with rfid.dll. Every struct except
 * CUSTOM_PARMS and REPLY_DATA uses Pack = 1, so its fields sit back to back with no alignment
 * padding and must match the native declarations byte for byte. The tag access request structs
 * pair their parameters with a callback delegate and an untyped custom pointer. The internal
 * structs describe reply pieces that REPLY_DATA overlays at one shared offset.
 */
using System;
using System.Runtime.InteropServices;

namespace rfid_cs
{
    public static class NativeStructs
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AlgorithmParms
        {
            public AlgorithmSingulation algorithm;
            public byte initQ;
            public byte minQ;
            public byte maxQ;
            public AlgorithmDualTarget dualTarget;
        };

        /// <summary>
        /// With Pack = 1 this struct is 5 bytes (1 + 2 + 2). Default alignment would add a padding
        /// byte after antennaId and make it 6.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AntennaSettingParms
        {
            public byte antennaId;
            public ushort dwellTime;
            public ushort powerLevel;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AntennaStateParms
        {
            public byte antennaId;
            public AntennaState state;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct AntennaStatus
        {
            public byte antId;                      /// Tx antenna ID
            public DataReplyAntennaState antState;  /// antenna state
        };

        /// <summary>
        /// Without a StructLayout attribute, C# applies sequential layout with default packing. The
        /// struct is therefore 8 bytes in a 32-bit process, and 16 in a 64-bit one, where 4 padding
        /// bytes follow SuccessPacket.
        /// </summary>
        public struct CUSTOM_PARMS
        {
            public IntPtr ReadBuf;
            public uint SuccessPacket;
        }

        /// <summary>
        /// antennaId sits at offset 0, powerLevel at 1 and frequency at 3, for 7 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CWParms
        {
            public byte antennaId;
            public ushort powerLevel;
            public uint frequency;
        }


        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EventNotifyParms
        {
            public EventNotifyID id;
            public EventNotifySetting setting;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FixedFreqParms
        {
            public byte number;
            /// <summary>
            /// ByValArray embeds MAX_SUPPORT_CHANNEL uints inline in the struct, and a shorter
            /// managed array makes the marshaller throw an ArgumentException.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = NativeDefines.MAX_SUPPORT_CHANNEL)]
            public uint[] frequency;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InfoParms
        {
            /// <summary>
            /// The field order puts revision at offset 0 and major at offset 3.
            /// </summary>
            public byte revision;
            public byte build;
            public byte minor;
            public byte major;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct InventoryData
        {
            /// <summary>
            /// The struct is 5 bytes: one byte for antId and two each for rssi and pc.
            /// </summary>
            public byte antId;          /// Tx antenna ID
            public ushort rssi;         /// Signal strength
            public ushort pc;           /// pc + epc ID
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InventoryParms
        {
            /// <summary>
            /// The delegate is marshalled as a native function pointer and must stay referenced for
            /// as long as the library may call it.
            /// </summary>
            public NativeDefines.RfidReplyCallback pCallback;
            /// <summary>
            /// These declarations never read or interpret this pointer.
            /// </summary>
            public IntPtr custom;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct InventoryStatus
        {
            public DataReplyInventoryState invState;      /// inventory state
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct KillParms
        {
            public uint killPassword;
            public NativeDefines.RfidReplyCallback pCallback;
            public IntPtr custom;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct LbtStatus
        {
            public DataReplyInterfererState interf; /// Rf interferer
            public ushort rssi;                     /// Signal strength
            public uint freq;                       /// frequency
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LockParms
        {
            public uint accessPassword;
            public LockState killPasswordAction;
            public LockState accessPasswordAction;
            public LockState epcMemoryAction;
            public LockState tidMemoryAction;
            public LockState userMemoryAction;
            public NativeDefines.RfidReplyCallback pCallback;
            public IntPtr custom;
        };


        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct OperationError
        {
            public byte antId;                              /// Tx antenna ID
            public DataReplyOperationErrorCode errorCode;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct QueryGroupParms
        {
            public QueryGroupSelected selected;
            public QueryGroupSession session;
            public QueryGroupTarget target;
        };

        /// <summary>
        /// Explicit layout with every member at offset 0 overlays the reply views like a C union,
        /// and the struct is as large as its largest member. Only the view that matches the reply
        /// holds meaningful fields, and reading another view reinterprets the same bytes. For
        /// example, InventoryData.antId and OperationError.antId share byte 0.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct REPLY_DATA
        {
            [FieldOffset(0)]
            public InventoryData inventoryData;
            [FieldOffset(0)]
            public TagAccessData tagAccessData;
            [FieldOffset(0)]
            public OperationError operationError;
            [FieldOffset(0)]
            public SystemError systemError;
            [FieldOffset(0)]
            public InventoryStatus inventoryStatus;
            [FieldOffset(0)]
            public AntennaStatus antennaStatus;
            [FieldOffset(0)]
            public LbtStatus lbtStatus;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ReadParms
        {
            public uint accessPassword;
            public BankType memoryBank;
            public ushort startAddress;
            public byte wordLength;
            public NativeDefines.RfidReplyCallback pCallback;
            public IntPtr custom;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SelectParms
        {
            public TagSelectMode mode;
            public TagSelectTarget target;
            public TagSelectAction action;
            public TagSelectTruncate truncate; 
            public BankType memoryBank;
            public ushort startAddress;
            /// <summary>
            /// bitLength is a byte, so it cannot exceed 255.
            /// </summary>
            public byte bitLength;
            /// <summary>
            /// The data behind this pointer belongs to the caller and must stay valid and unmoved
            /// until the call returns.
            /// </summary>
            public IntPtr memoryData;	///byte order - MSB first in octet order
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SystemError
        {
            public DataReplySystemErrorCode errorCode;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TagAccessData
        {
            public DataReplyOperationID operationID;
            public DataReplyTagAccessErrorCode errorCode;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TxOnOffTimeParms
        {
            public ushort onTime;
            public ushort offTime;
        }


        /// <summary>
        /// The nested CWParms adds its packed 7 bytes, so duration starts at offset 7 and the
        /// struct is 11 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TxRandDataParms
        {
            public CWParms cw;
            public uint duration;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UserInventoryParms
        {
            public uint accessPassword;
            public BankType memoryBank;
            public ushort startAddress;
            public byte wordLength;
            public NativeDefines.RfidReplyCallback pCallback;
            public IntPtr custom;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct VersionInfoParms
        {
            /// <summary>
            /// The wrapper has a single InfoParms member, so its 4-byte layout is identical to that
            /// struct's.
            /// </summary>
            public InfoParms info;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WriteParms
        {
            public uint accessPassword;
            public BankType memoryBank;
            public ushort startAddress;
            /// <summary>
            /// wordLength is a byte, which caps it at 255.
            /// </summary>
            public byte wordLength;
            /// <summary>
            /// The caller owns this unmanaged data, which must remain valid and unmoved until the
            /// call returns.
            /// </summary>
            public IntPtr memoryData;
            public NativeDefines.RfidReplyCallback pCallback;
            public IntPtr custom;
        };
    }
}
