/*
 * Reports facts about the local machine for licensing: its name, OS version, clock and UTC offset,
 * the license folder from configuration, file system access and the core count. The constructor
 * captures the machine name and the offset once, while the clock, OS version and license folder
 * are read again on each access. GetCoreCount goes to a platform object built in the constructor
 * and handed the MessageLogged event. The nested ProcessorInformation class counts physical cores
 * through the Win32 GetLogicalProcessorInformation call, using the two-call sizing pattern.
 */
using System;
using System.Runtime.InteropServices;
using IxbeLix.Annotations;
using IxbeLix.Repository.Configuration;
using IxbeLix.Repository.Logging;

namespace IxbeLix.Repository.Licensing
{
	internal class Computer : IComputer
	{
		private readonly IPlatform _platform;

		public Computer(IFileSystem filesystem)
		{
			_platform = new PlatformWin32NetFx(MessageLogged);
			MachineName = Environment.MachineName;
			this.FileSystem = filesystem;
			// The offset is in whole minutes and fixed at construction, so UTC+05:30 gives 330 and
			// UTC-08:00 gives -480; a later daylight-saving change is not picked up by this
			// instance.
			TimeZoneOffset = Convert.ToInt32(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes);
		}

		public Computer() : this(new FileSystem())
		{
		}

		[NotNull]
		public ICoreCountDetails GetCoreCount()
		{
			return _platform.GetCoreCount();
		}

		public event EventHandler<WriteLogEntryEventArgs> MessageLogged;

		public string MachineName { get; }

		public DateTime CurrentDateTime => DateTime.Now;

		public int TimeZoneOffset { get; }

		public IFileSystem FileSystem { get; }

		public string ConfigFileLicenseFolder => RepositoryConfig.LicenseFolder;

		public string OsVersion => Environment.OSVersion.ToString();

		internal static class ProcessorInformation
		{
			/// <summary>
			/// The first sizing call, made with a null buffer, is expected to fail with this code.
			/// </summary>
			private const int ERROR_INSUFFICIENT_BUFFER = 122;

			[DllImport("kernel32.dll", SetLastError = true)]
			private static extern bool GetLogicalProcessorInformation(IntPtr buffer, ref uint returnLength);

			public static int GetCoreCount()
			{
				var coreCount = 0;
				SYSTEM_LOGICAL_PROCESSOR_INFORMATION[] processors = InternalGetLogicalProcessorInformation();
				for (var i = 0; i < processors.Length; i++)
				{
					// Win32 reports one RelationProcessorCore entry per physical core, so logical
					// processors that share a core add only one.
					if (processors[i].Relationship == LOGICAL_PROCESSOR_RELATIONSHIP.RelationProcessorCore)
					{
						coreCount += 1;
					}
				}
				return coreCount;
			}

			/// <summary>
			/// The first call passes a null buffer so the API writes the needed byte count into
			/// bufferSize, and any other error throws. The second call fills unmanaged memory,
			/// which finally frees even when that call throws.
			/// </summary>
			private static SYSTEM_LOGICAL_PROCESSOR_INFORMATION[] InternalGetLogicalProcessorInformation()
			{
				uint bufferSize = 0;
				GetLogicalProcessorInformation(IntPtr.Zero, ref bufferSize);
				if (Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
				{
					var p = Marshal.AllocHGlobal((int)bufferSize);
					try
					{
						if (!GetLogicalProcessorInformation(p, ref bufferSize))
						{
							throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
						}
						int structSize = Marshal.SizeOf(typeof(SYSTEM_LOGICAL_PROCESSOR_INFORMATION));
						// Entries are fixed size, so if the struct marshals to 32 bytes, a
						// 384-byte buffer gives 12 entries.
						int count = (int)bufferSize / structSize;
						var processors = new SYSTEM_LOGICAL_PROCESSOR_INFORMATION[count];
						var ptr = p;
						for (int i = 0; i < count; i++)
						{
							processors[i] = (SYSTEM_LOGICAL_PROCESSOR_INFORMATION)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(SYSTEM_LOGICAL_PROCESSOR_INFORMATION));
							ptr += structSize;
						}
						return processors;
					}
					finally
					{
						Marshal.FreeHGlobal(p);
					}
				}
				else
				{
					throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
				}
			}

			[StructLayout(LayoutKind.Sequential)]
			private struct CACHE_DESCRIPTOR
			{
				private byte Level;
				private byte Associativity;
				private ushort LineSize;
				private uint Size;
				private PROCESSOR_CACHE_TYPE Type;
			}

			/// <summary>
			/// The values run from zero in the Win32 order, so reordering the members would misread
			/// Relationship.
			/// </summary>
			private enum LOGICAL_PROCESSOR_RELATIONSHIP
			{
				RelationProcessorCore,
				RelationNumaNode,
				RelationCache,
				RelationProcessorPackage,
				RelationGroup,
				RelationAll = 0xffff
			}

			[StructLayout(LayoutKind.Sequential)]
			private struct NUMANODE
			{
				private uint NodeNumber;
			}

			[StructLayout(LayoutKind.Sequential)]
			private struct PROCESSORCORE
			{
				private byte Flags;
			}

			private enum PROCESSOR_CACHE_TYPE
			{
				CacheUnified,
				CacheInstruction,
				CacheData,
				CacheTrace
			}

			[StructLayout(LayoutKind.Sequential)]
			private struct SYSTEM_LOGICAL_PROCESSOR_INFORMATION
			{
				#pragma warning disable S4469 // Layout mirrors the Win32 structure
				public UIntPtr ProcessorMask;
				public LOGICAL_PROCESSOR_RELATIONSHIP Relationship;
				public SYSTEM_LOGICAL_PROCESSOR_INFORMATION_UNION ProcessorInformation;
				#pragma warning restore S4469 // Layout mirrors the Win32 structure
			}

			/// <summary>
			/// Every member overlays offset 0, and the two reserved 64-bit fields make the union 16
			/// bytes like the native one, which keeps the stride through the buffer correct.
			/// </summary>
			[StructLayout(LayoutKind.Explicit)]
			private struct SYSTEM_LOGICAL_PROCESSOR_INFORMATION_UNION
			{
				[FieldOffset(0)] private PROCESSORCORE ProcessorCore;
				[FieldOffset(0)] private NUMANODE NumaNode;
				[FieldOffset(0)] private CACHE_DESCRIPTOR Cache;
				[FieldOffset(0)] private UInt64 Reserved1;
				[FieldOffset(8)] private UInt64 Reserved2;
			}
		}
	}
}
