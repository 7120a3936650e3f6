/*
 * Builds a per-machine identifier from hardware properties and provides static helpers for
 * whole-file I/O, text stored in named file streams, and RSA signature checks. ComputeMachineId
 * uses a cached hardware string when it is long enough. Otherwise it tries GetProcessorId, then
 * GetNicSerial, then GetBoardSerial. It then transforms the result and formats 16 bytes of it into
 * a grouped string. The hardware getters that keep a loaded flag query WMI once per process and
 * then return their cached value, including an empty one. The other getters, such as
 * GetEthernetMacAddress, GetSystemUuid and GetDeviceName, follow the same cache pattern over
 * different WMI classes and network APIs.
 */
# pragma warning disable 1591

namespace HardwareFingerprint
{
	internal partial class MachineIdProvider : System.ComponentModel.LicenseProvider
	{
		private uint formatVersion = 1;

		/// <summary>
		/// Every step reads and rewrites the shared static MachineId, so that member holds the
		/// finished identifier once the call returns.
		/// </summary>
		internal static string ComputeMachineId()
		{
			MachineId = "";
			// A cached hardware id is used only when it is non-null and at least 29 characters
			// long. A shorter value is ignored and the hardware is queried instead.
			if(cachedHardwareId != null)
			{
				if(cachedHardwareId.Length >= 29)
				{
					MachineId = cachedHardwareId;
				}
			}
			
			if(MachineId == "")
			{
				// The fallback chain is driven by exceptions, not by empty results. GetProcessorId
				// catches its own WMI errors and returns its cached value, so the NIC and board
				// sources run only if something outside that catch throws.
				try
				{
					MachineId = GetProcessorId();
				}
				catch
				{
					try
					{
						MachineId = GetNicSerial();
					}
					catch
					{
						try
						{
							MachineId = GetBoardSerial();
						}
						catch
						{
							MachineId = "";
						}
					}
				}
			}
			// A fixed suffix from the string table is appended in every case, including when no
			// hardware value was found.
			MachineId +=  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1834);
			
			// IdPrefix is prepended only when it is non-empty. Changing the prefix gives a
			// different identifier on the same machine.
			if (  IdPrefix.Length  >  0  )
			{
				MachineId = IdPrefix + MachineId;
			}
			
			MachineId = VIfhScej3A(MachineId);
			// UTF-16 uses two bytes per character, so the 16 bytes taken below cover the first 8
			// characters of the transformed string. That string must be at least 8 characters
			// long, or the loop indexes past the array.
			System.Byte[] idBytes = System.Text.Encoding.Unicode.GetBytes(MachineId);
			MachineId = "";
			for(int i = 0 ; i < 16 ; i++)
			{
				// Each byte is formatted with the same table format string that GetAdapterAddress
				// uses for adapter bytes, and the results are joined with no separator.
				MachineId += idBytes[i].ToString(A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1700));
			}
			// The hex body is wrapped between two fixed table strings before the separators are
			// inserted.
			MachineId =  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1822) + MachineId + A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1828);
			// The inserts run in ascending order on a growing string, so each later offset already
			// counts the separators added before it. With a one-character separator, offsets 9,
			// 14, 19 and 24 leave four characters between separators.
			MachineId = MachineId.Insert(9,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(60));
			MachineId = MachineId.Insert(14,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(60));
			MachineId = MachineId.Insert(19,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(60));
			MachineId = MachineId.Insert(24,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(60));
			return MachineId;
		}
		
		/// <summary>
		/// Any exception becomes a return value of 0, so 0 means either a failure or an empty
		/// write. The argument order is rearranged to match WriteStreamText.
		/// </summary>
		internal static uint TryWriteFileBytes(string path, string streamName, string text)
		{
			try
			{
				
				return WriteStreamText(text, path, streamName);
				
			}
			catch
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Any failure, including a stream that does not exist, returns an empty string. Callers
		/// therefore cannot tell a missing stream from an empty one.
		/// </summary>
		internal static string TryReadStreamText(string path, string streamName)
		{
			try
			{
				return ReadStreamText(path, streamName);
			}
			catch
			{
				return "";
			}
		}
		
		internal static PaddedRsa LoadRsaKey(string keyXml, int keySize)
		{
			// The key size goes to the constructor before the XML key is imported. Exceptions from
			// either step reach the caller, because nothing here catches them.
			PaddedRsa rsaProvider = new PaddedRsa(keySize);
			rsaProvider.FromXmlString(keyXml);
			return rsaProvider;
		}
		
		internal static bool VerifyRsaSignature(PaddedRsa rsa, byte[] data, System.Byte[] signature)
		{
			// Any exception from VerifyData reaches the caller.
			return rsa.VerifyData(data, signature);
		}
		
		internal static byte[] ReadAllFileBytes(string path)
		{
			// FileShare.Read lets other readers open the file while it is being read, but not
			// writers.
			using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
			{
				int offset = 0;
				long length = stream.Length;
				// The stream length is cast to int, so the file must be smaller than int.MaxValue
				// bytes.
				int remaining =  ((int)( length ));
				byte[] buffer = new byte[remaining];
				// Stream.Read may return fewer bytes than requested, so the loop advances offset
				// and remaining until the whole length has been read.
				while (remaining > 0)
				{
					int read = stream.Read(buffer, offset, remaining);
					offset += read;
					remaining -= read;
				}
				return buffer;
			}
		}

		public static void WriteAllFileBytes(string path, byte[] data) {
			// FileMode.Create truncates an existing file or creates a new one, so the file ends up
			// holding exactly data.
			using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read)) {
				stream.Write(data, 0, data.Length);
			}
		}

		private static string ReadStreamText(string path, string streamName)
		{
			// The stream is opened by joining the path, a table separator and the stream name.
			// Share mode 1 and disposition 3 are the Win32 FILE_SHARE_READ and OPEN_EXISTING
			// values, so a missing stream fails rather than being created.
			uint handle = CreateFile(path +  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1918) + streamName, (GenericReadAccess), (1), System.IntPtr.Zero, 3, (0), System.IntPtr.Zero);
			// 0xffffffff is the 32-bit form of INVALID_HANDLE_VALUE. Any other value is treated as
			// an open handle.
			if (handle != 0xffffffff)
			{
				uint size = GetFileSize(handle, System.IntPtr.Zero);
				byte[] buffer = new byte[((long)( size ))];
				uint bytesRead = 0;
				// The whole size reported by GetFileSize is requested in a single ReadFile call,
				// and the handle is closed before the bytes are decoded.
				ReadFile(handle, buffer, size, ref bytesRead, System.IntPtr.Zero);
				CloseHandle(handle);
				return System.Text.Encoding.ASCII.GetString(buffer, 0, buffer.Length);
			}
			else
			{
				// The exception message is only the path. TryReadStreamText turns this exception
				// into an empty string.
				throw new System.Exception(path);
			}
		}

		private static uint WriteStreamText(string text, string path, string streamName)
		{
		   // ASCII encoding replaces each non-ASCII character with a question mark, so such text
		   // does not round-trip through ReadStreamText.
		   System.Byte[] data = System.Text.Encoding.ASCII.GetBytes(text);
		   uint bytesWritten = 0;
		   // Share mode 2 and disposition 2 are FILE_SHARE_WRITE and CREATE_ALWAYS, so any
		   // existing stream content is replaced rather than appended to.
		   uint handle = CreateFile(path +  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1918) + streamName, (GenericWriteAccess), (2), System.IntPtr.Zero, 2, (0), System.IntPtr.Zero);
		   bool succeeded = WriteFile(handle, data, ((uint)( data.Length )), ref bytesWritten, System.IntPtr.Zero);
		   CloseHandle(handle);
		   // The handle is closed before the result is checked, so a failed write still releases
		   // it before the Win32Exception is thrown.
		   if (!succeeded)
		   {
			   throw new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
		   }
		   return bytesWritten;
		}

		private static string GetBoardSerial()
		{
		   try
		   {
			   // The first instance whose property holds a non-empty string wins. Instances whose
			   // property read throws, for example on a null value, are skipped.
			   if (!boardSerialLoaded)
			   {
					string serial = string.Empty;

				   System.Management.ManagementClass managementClass = new System.Management.ManagementClass( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1924));
				   System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
				   foreach (System.Management.ManagementObject instance in instances)
				   {
					   if (serial == string.Empty)
					   {
						   try
						   {
							   serial = instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1958)].Value.ToString();
							   if (serial.Length == 0)
							   {
								   serial = string.Empty;
							   }
							   else
							   {
									break;
							   }
						   }
						   catch
						   {
						   }
					   }
				   }
					SaUZheeXBm = serial;
			   }
		   }
		   catch
		   {
		   }
		   // The flag is set after the try block, so a failed query is also cached and not
		   // retried. If the query failed before assignment, SaUZheeXBm keeps its previous value.
		   boardSerialLoaded = true;
		   
		   if ( SaUZheeXBm == string.Empty  )
		   {
			   SaUZheeXBm = "";
		   }
		   return SaUZheeXBm;
		}

		private static string GetProcessorId()
		{
			if (!processorIdLoaded)
			{
				// The flag is set before the query, so a failing query is not retried on later
				// calls.
				processorIdLoaded = true;
				try
				{
					System.Management.ManagementObjectCollection moc = QueryWmiClass( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1984));
					// One collection is read for three properties, and their first values are
					// concatenated. GetFirstPropertyValue yields an empty string for a missing
					// property, so a partial result is still combined.
					cachedProcessorId = GetFirstPropertyValue(moc, A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2018)) + GetFirstPropertyValue(moc, A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2036)) + GetFirstPropertyValue(moc, A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2064));
				}
				catch
				{
				}
				
				if ( cachedProcessorId == string.Empty  )
				{
					cachedProcessorId = "";
				}
			}
			return cachedProcessorId;
		}
		
		private static string GetAdapterMacAddress()
		{
			if (!macAddressLoaded)
			{
				try
				{
					// The native GetAdaptersInfo path is tried first. The WMI scan below runs only
					// when that path returns an empty string.
					string drives = GetAdapterAddress();

					if ( drives.Length  ==  0  )
					{
						drives = string.Empty;
						
						System.Management.ManagementClass managementClass = new System.Management.ManagementClass( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2092));
						System.Management.ManagementObjectCollection instances = managementClass.GetInstances();

						foreach (System.Management.ManagementObject instance in instances)
						{
							// The scan stops at the first instance whose boolean property is true
							// and whose second property is non-empty. That value is uppercased and
							// stripped of the table separator.
							if (drives != string.Empty)
							{
								break;
							}
							try
							{
								if (instance[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2162)] != null)
								{
									if ((bool)instance[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2162)])
									{
										if (instance[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2184)] != null && instance[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2184)].ToString().Length > 0)
										{
											drives = instance[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2184)].ToString().ToUpper();
											drives = drives.Replace( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1918), "");
										}
									}
								}
							}
							catch
							{
							}
						}
					}
					cachedMacAddress = drives;
				}
				catch
				{
				}

				// The flag is set outside the try block, so an empty or failed lookup is cached as
				// well.
				macAddressLoaded = true;
			}

			if ( cachedMacAddress == string.Empty  )
			{
				cachedMacAddress = "";
			}
			return cachedMacAddress;
		}

		private static string GetEthernetMacAddress()
		{
			if (!ethernetMacLoaded)
			{
				try
				{
					System.Collections.Generic.List<string> adapterMacs = new System.Collections.Generic.List<string>();

					System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2208));
					foreach (System.Management.ManagementObject adapter in searcher.Get())
					{
						// Addresses are collected with the table separator removed. This lets them
						// match PhysicalAddress.ToString(), which gives hex digits with no
						// separators.
						if (adapter[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2436)].ToString().Contains( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2462)))
						{
							string mac = adapter[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2474)].ToString().Replace( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1918), "");

							adapterMacs.Add(mac);
						}
					}
					
					
					string bestMac = "";
					int bestIndex = int.MaxValue;
					foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
					{
						// Only Ethernet-type interfaces that support IPv4 and whose address also
						// appeared in the WMI list are candidates.
						if (nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet || 
							nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetFx || 
							nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetT)
						{
							if (nic.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
							{
								string physicalAddress = nic.GetPhysicalAddress().ToString();							

								if (adapterMacs.Contains(physicalAddress))
								{
									System.Net.NetworkInformation.IPv4InterfaceProperties ipv4Properties = nic.GetIPProperties().GetIPv4Properties();
									// The interface with the lowest IPv4 index wins. The strict
									// comparison keeps the first interface seen when two share an
									// index.
									if (ipv4Properties != null && ipv4Properties.Index < bestIndex)
									{
										bestIndex = ipv4Properties.Index;
										bestMac = physicalAddress;
									}
								}
							}
						}
					}
					
					string formatted = "";

					if ( bestMac.Length  >  0   )
					{
						// The hex string is split into two-character pairs with a separator
						// between them, so 001A2B3C4D5E becomes six pairs starting 00, 1A and 2B.
						for ( int i = 0; i < bestMac.Length / 2; i++)
						{
							if ( i > 0  )
							{
								formatted +=  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(60);
							}
							formatted += bestMac.Substring(i * 2, 2);
						}
						cachedEthernetMac = formatted;
					}
					else
					{
						// When no candidate matches, or when the query throws, the value comes
						// from GetAdapterMacAddress instead.
						cachedEthernetMac = GetAdapterMacAddress();
					}
				}
				catch
				{
					cachedEthernetMac = GetAdapterMacAddress();
				}
				ethernetMacLoaded = true;
				
				if ( cachedEthernetMac == string.Empty  )
				{
					cachedEthernetMac = "";
				}
			}
			return cachedEthernetMac;
		}

		/// <summary>
		/// A successful ToString ends the search even when the text is empty. An instance whose
		/// property is missing or null throws inside the inner try and is skipped. Any failure in
		/// the class query returns an empty string.
		/// </summary>
		internal static string GetWmiPropertyValue(	string className,  string propertyName)
		{
			string value = "";
			try
			{
				System.Management.ManagementClass managementClass = new System.Management.ManagementClass(className);
				System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (System.Management.ManagementObject instance in instances)
				{
					if (value == "")
					{
						try
						{
							value = instance[propertyName].ToString();
							break;
						}
						catch
						{
							value = "";
						}
					}
				}
			}
			catch
			{
				value = "";
			}
			return value;
		}
		/// <summary>
		/// This works like GetWmiPropertyValue but over a collection the caller already has. One
		/// query can then serve several property reads, as in GetProcessorId and GetSystemUuid.
		/// </summary>
		internal static string GetFirstPropertyValue(	System.Management.ManagementObjectCollection instances,  string propertyName)
		{
			string value = "";
			try
			{
				foreach (System.Management.ManagementObject instance in instances)
				{
					if (value == "")
					{
						try
						{
							value = instance[propertyName].ToString();
							break;
						}
						catch
						{
							value = "";
						}
					}
				}
			}
			catch
			{
				value = "";
			}
			return value;
		}
		/// <summary>
		/// This method has no error handling. Its callers wrap it in their own try blocks.
		/// </summary>
		internal static System.Management.ManagementObjectCollection QueryWmiClass(System.String className)
		{
			System.Management.ManagementClass managementClass = new System.Management.ManagementClass(className);
			System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
			return instances;
		}

		private static string GetSystemUuid()
		{
			if (!systemUuidLoaded)
			{
				try
				{
					// The flag is set before the query, so a failure leaves an empty string cached
					// and is not retried.
					systemUuidLoaded = true;
					System.Management.ManagementObjectCollection moc = QueryWmiClass( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2498));
					// The first values of four properties from one collection are concatenated, so
					// a missing property just contributes an empty string.
					cachedSystemUuid = GetFirstPropertyValue(moc,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2036)) + GetFirstPropertyValue(moc,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2522)) + GetFirstPropertyValue(moc,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2560)) + GetFirstPropertyValue(moc,  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2586));
				 }
				catch
				{
					cachedSystemUuid = "";
				}
			}
			return cachedSystemUuid;
		}
		
		private static string GetDiskSerial()
		{
			if (!diskSerialLoaded)
			{
				try
				{
					diskSerialLoaded = true;
					// The flag is set first, so the single GetWmiPropertyValue result, empty or
					// not, is returned on every later call.
					cachedDiskSerial = GetWmiPropertyValue( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2604), A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2064));
				 }
				catch
				{
					cachedDiskSerial = "";
				}
			}
			return cachedDiskSerial;
		}

		private static string GetNicSerial()
		{
			// Later calls return the cached value, while the first call returns an empty string
			// whenever no serial is found.
			if (nicSerialLoaded)
			{
				return cachedNicSerial;
			}
			else
			{
				nicSerialLoaded = true;
				cachedNicSerial = "";

				try
				{
					System.Collections.ArrayList processorIds = new System.Collections.ArrayList();

					System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2650));
					foreach (System.Management.ManagementObject processor in searcher.Get())
					{
						if (processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2712)]!= null)
						{
							// Only objects whose status property is present and equals neither of
							// the two excluded table values contribute their id.
							if ( processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)]!= null  &&  processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)].ToString()  !=  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2762)  &&  processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)].ToString()  !=  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2772)  )
							{
								processorIds.Add(processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2712)].ToString());
							}
						}
					}

					searcher = new System.Management.ManagementObjectSearcher( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2784));
					System.Management.ManagementObjectCollection boards = searcher.Get();

					// Ids are tried in the order they were collected. The first matching object
					// with a usable serial ends the method.
					foreach (string processorId in processorIds)
					{
						foreach (System.Management.ManagementObject board in boards)
						{
							if (board[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2854)]!=null)
							{
								System.String deviceId = board[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2854)].ToString();
								if (deviceId == processorId && board[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2064)]!=null)
								{
									System.Object serial = board[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2064)];
									// An empty serial, or one that starts with character code 31,
									// breaks the inner loop and moves on to the next collected id.
									if ( serial == null  ||  serial.ToString()  ==  string.Empty  ||  serial.ToString()[0]  ==  System.Convert.ToChar(31) )
									{
										break;
									}
									cachedNicSerial = serial.ToString().Trim();
									return cachedNicSerial;
								}
							}
						}
					}
				}
				catch
				{
					cachedNicSerial = "";
				}
			}
			return "";
		}

		/// <summary>
		/// Unlike GetNicSerial, the serial comes from the first query. It is stored per id only
		/// when it is non-empty after trimming, and a later duplicate id overwrites an earlier one.
		/// </summary>
		private static string GetDeviceSerial()
		{
			if (deviceSerialLoaded)
			{
				return cachedDeviceSerial;
			}
			else
			{
				deviceSerialLoaded = true;
				cachedDeviceSerial = "";

				try
				{
					System.Collections.ArrayList processorIds = new System.Collections.ArrayList();

					System.Collections.Generic.Dictionary<string,string> serialsById = new System.Collections.Generic.Dictionary<string,string>();

					System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2650));
					foreach (System.Management.ManagementObject processor in searcher.Get())
					{
						if (processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2712)]!= null)
						{
							if ( processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)]!= null  &&  processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)].ToString()  !=  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2762)  &&  processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)].ToString()  !=  A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2772)  )
							{
								processorIds.Add(processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2712)].ToString());

								if ( processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2064)]!= null &&  processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2064)].ToString().Trim().Length > 0 )
								{
									serialsById[processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2712)].ToString()] = processor[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2064)].ToString().Trim();
								}
							}
						}
					}
					
					searcher = new System.Management.ManagementObjectSearcher( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2784));
					System.Management.ManagementObjectCollection boards = searcher.Get();

					foreach (string processorId in processorIds)
					{
						foreach (System.Management.ManagementObject board in boards)
						{

							if (board[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2854)]!=null)
							{
								System.String deviceId = board[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2854)].ToString();
								// The second query only confirms that the id exists there. The
								// returned serial is the one stored from the first query.
								if (deviceId == processorId &&
									serialsById.ContainsKey(deviceId) )
								{
									cachedDeviceSerial =  serialsById[ deviceId];
									return cachedDeviceSerial;
								}
							}
						}
					}
				 }
				 catch
				 {}
			}
			return "";
		}

		private static string GetDeviceName()
		{
		   if (!deviceNameLoaded)
		   {
				deviceNameLoaded = true;
				try
				{
					string name = string.Empty;
					System.Management.ManagementClass managementClass = new System.Management.ManagementClass( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2864));
					System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (System.Management.ManagementObject instance in instances)
					{
						try
						{
							// A candidate name is cleared if it contains the table marker string
							// or if its status equals either excluded value. The loop then moves
							// on to the next instance.
							if (name == string.Empty)
							{
								if (instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2898)]!=null)
								{
									if (instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2898)].Value != null)
									{
										name = instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2898)].Value.ToString();
										if (name.Length > 0 && name.IndexOf( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2924)) >= 0)
										{
											name = "";
										}

										if (instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)]!=null)
										{
											if (instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)].Value != null)
											{
												if (instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)].Value.ToString() == A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2762))
												{
													name = "";
												}

												if (instance.Properties[ A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2732)].Value.ToString() == A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(2772))
												{
													name = "";
												}
											}
										}

										if (name.Length == 0)
										{
											name = string.Empty;
										}
										else
										{
											break;
										}
									}
								}
							}
						}
						catch
						{
						}
					}

					if (name == string.Empty)
					{
						name = "";
					}
					cachedDeviceName = name;

					if ( cachedDeviceName.Length  >  0  )
					{
						// Only the text after the last backslash is kept, so A\B\C becomes C. A
						// name without a backslash is kept whole.
						string[] parts = cachedDeviceName.Split('\\');
						cachedDeviceName = parts[parts.Length - 1];
					}
				 }
				 catch
				 {
					 cachedDeviceName = "";
				 }
		   }
		   return cachedDeviceName;
		}

		internal static string GetAdapterAddress()
		{
			string drives = string.Empty;
			try
			{
				// The first buffer is sized for one structure. If GetAdaptersInfo reports a larger
				// required size, the buffer is grown to that size and the call is repeated once.
				long bufferSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(AdapterInfoBlock));
				System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(new System.IntPtr(bufferSize));
				int result = GetAdaptersInfo(buffer, ref bufferSize);
				if (result == 0x6F)// if buffer to small reallocate
				{
					buffer = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(buffer, new System.IntPtr(bufferSize));
					result = GetAdaptersInfo(buffer, ref bufferSize);
				}
				if (result  ==  0)
				{
					System.IntPtr pAdapterInfo = buffer;
					// Only the first structure in the buffer is read. Its byte array BWSfKWyyVL is
					// formatted up to the count held in Rtkf7RbrFw.
					AdapterInfoBlock adapterInfo = (AdapterInfoBlock)System.Runtime.InteropServices.Marshal.PtrToStructure(pAdapterInfo, typeof(AdapterInfoBlock));
					// Get the first adapter's mac address
					for (int i = 0; i < (long)((ulong)adapterInfo.Rtkf7RbrFw); i++)
					{
						drives += adapterInfo.BWSfKWyyVL[i].ToString( A6yJVNZuoAn9NC1LAS.StringLookup.Bb3jwS8CZ(1700));
					}
					// The buffer is freed on both the success path and the failure path. Any
					// exception is swallowed, and the method then returns an empty string.
					System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
				}
				else
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
				}
			}
			catch
			{
			}
			if ( drives == string.Empty  )
			{
				drives = "";
			}
			return drives;
		}

		/// <summary>
		/// These six predicates return constants, so a caller that branches on them takes the same
		/// branch every time.
		/// </summary>
		internal static bool IsSupportedPlatform()
		{
			return true;
		}
		
		internal static bool IsLegacyMode()
		{
			return false;
		}
		
		internal static bool IsWindowsHost()
		{
			return true;
		}
		
		internal static bool IsDebugBuild()
		{
			return false;
		}
		
		internal static bool IsUnicodeEncoding()
		{
			return true;
		}
		
		internal static bool IsFallbackPath()
		{
			return false;
		}
		
		internal partial class MessagePlaceholders
		{
			/// <summary>
			/// Forty static string fields are declared here with no initializers, so each one is
			/// null until something assigns it.
			/// </summary>
			internal static string StoredText01;
			internal static string StoredText02;
			internal static string StoredText03;
			internal static string StoredText04;
			internal static string StoredText05;
			internal static string StoredText06;
			internal static string StoredText07;
			internal static string StoredText08;
			internal static string StoredText09;
			internal static string StoredText10;
			internal static string StoredText11;
			internal static string StoredText12;
			internal static string StoredText13;
			internal static string StoredText14;
			internal static string StoredText15;
			internal static string StoredText16;
			internal static string StoredText17;
			internal static string StoredText18;
			internal static string StoredText19;
			internal static string StoredText20;
			internal static string StoredText21;
			internal static string StoredText22;
			internal static string StoredText23;
			internal static string StoredText24;
			internal static string StoredText25;
			internal static string StoredText26;
			internal static string StoredText27;
			internal static string StoredText28;
			internal static string StoredText29;
			internal static string StoredText30;
			internal static string StoredText31;
			internal static string StoredText32;
			internal static string StoredText33;
			internal static string StoredText34;
			internal static string StoredText35;
			internal static string StoredText36;
			internal static string StoredText37;
			internal static string StoredText38;
			internal static string StoredText39;
			internal static string StoredText40;
		}
	}
}

# pragma warning restore 1591
