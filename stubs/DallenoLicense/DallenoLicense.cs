// Stand-in for the DallenoLicense licence engine and its web registration (a licence server), which
// can't be had. Only the members 010 MidaVan's licence window calls, written from that caller. It reads
// the machine identifiers and reads and writes the per-product licence file, but it holds no key check:
// CheckLicense answers unlicensed for every licence, and RegisterWeb always refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

public class DallenoLicense
{
    /// <summary>
    /// The products licensed; the window casts them to uint for CheckLicense.
    /// </summary>
    public enum AppIds { MGC, SVA, MDSC, DigitalTwin }

    public string m_SerialNumber;
    public string m_UserName;
    public string m_UserPhone;
    public string m_UserEmail;
    public string m_RqDate;

    /// <summary>
    /// The machine's identifiers as one record per product, with the install ID shown to the user.
    /// </summary>
    public class PCInfo
    {
        public string m_InstallID;
        public uint m_VolSec;
        public uint m_MacLo;
        public uint m_MacHi;
        public uint m_Sec;

        public void Set(uint VolSec, uint MacLo, uint MacHi, uint Sec)
        {
            m_VolSec = VolSec;
            m_MacLo = MacLo;
            m_MacHi = MacHi;
            m_Sec = Sec;
            m_InstallID = string.Format("{0:X8}-{1:X4}{2:X8}-{3:X8}", VolSec, MacHi, MacLo, Sec);
        }
    }

    /// <summary>
    /// The MAC address of the first network adapter that has one (not the loopback): its first two
    /// bytes in Hi, the other four in Lo. Both are 0 when the machine has none.
    /// </summary>
    public static void GetInstallIDMACAddressStr(out uint MacLo, out uint MacHi)
    {
        MacLo = 0;
        MacHi = 0;
        foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
        {
            byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
            if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Length == 6 && mac.Any(b => b != 0))
            {
                MacHi = (uint)(mac[0] << 8 | mac[1]);
                MacLo = (uint)(mac[2] << 24 | mac[3] << 16 | mac[4] << 8 | mac[5]);
                return;
            }
        }
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool GetVolumeInformation(string RootPathName, StringBuilder VolumeNameBuffer, int VolumeNameSize,
        out uint VolumeSerialNumber, out uint MaximumComponentLength, out uint FileSystemFlags, StringBuilder FileSystemNameBuffer, int FileSystemNameSize);

    /// <summary>
    /// The serial number of the system volume; 0 where Windows' kernel32 isn't there to tell it.
    /// </summary>
    public static uint GetVolumeSN()
    {
        try
        {
            string root = Environment.GetEnvironmentVariable("SystemDrive") + "\\";
            if (GetVolumeInformation(root, null, 0, out uint serial, out uint maxLength, out uint flags, null, 0))
            {
                return serial;
            }
        }
        catch (DllNotFoundException)
        {
        }
        catch (EntryPointNotFoundException)
        {
        }
        return 0;
    }

    /// <summary>
    /// Now, in seconds since 1970 (UTC).
    /// </summary>
    public static uint GetTime()
    {
        return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// The licence file of one product, in the machine's common application data folder.
    /// </summary>
    public static string GetDallenoLicensePath(AppIds AppId)
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dalleno", AppId + ".ini");
    }

    /// <summary>
    /// Writes this licence's fields to the file (bToFile true) or reads them from it; a missing file
    /// leaves the fields as they are.
    /// </summary>
    public void Exchange(bool bToFile, string Path)
    {
        if (bToFile)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            File.WriteAllLines(Path, new[]
            {
                "[License]",
                "SerialNumber=" + m_SerialNumber,
                "UserName=" + m_UserName,
                "UserPhone=" + m_UserPhone,
                "UserEmail=" + m_UserEmail,
                "RqDate=" + m_RqDate,
            });
            return;
        }
        if (!File.Exists(Path))
        {
            return;
        }
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(Path))
        {
            int eq = line.IndexOf('=');
            if (eq > 0)
            {
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
            }
        }
        values.TryGetValue("SerialNumber", out m_SerialNumber);
        values.TryGetValue("UserName", out m_UserName);
        values.TryGetValue("UserPhone", out m_UserPhone);
        values.TryGetValue("UserEmail", out m_UserEmail);
        values.TryGetValue("RqDate", out m_RqDate);
    }

    /// <summary>
    /// The engine's key check isn't here, and no key is made for it: every licence answers unlicensed.
    /// </summary>
    public static bool CheckLicense(uint AppId, uint VolSec, uint MacLo, ref DallenoLicense License)
    {
        return false;
    }

    /// <summary>
    /// The registration server can't be reached from here: every registration is refused.
    /// </summary>
    public string RegisterWeb(AppIds AppId, PCInfo Info, bool IsLicensed, string SerialNumber, string UserName, string UserPhone, string UserEmail)
    {
        return "Registration of " + AppId + " refused: the licence server is not available.";
    }
}
