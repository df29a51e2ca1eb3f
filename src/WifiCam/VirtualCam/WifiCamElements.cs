/*
 * Defines the XML-serialized settings for camera views and loads them from a fixed file under the
 * user's Personal folder. Each view keeps its login ID and password only in encrypted form in the
 * ID and PW elements. The plain loginID and loginPassword properties are skipped by the serializer
 * and encrypt or decrypt through RijndaelCrypto on every access. CameraViewManagerElements.load
 * reads the whole file into a new object and publishes it as the shared instance only when reading
 * succeeds.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace WifiCam.VirtualCam
{
    /// <summary>
    /// Serialized under the given type name, with each value written as its member name, such as
    /// NTSC.
    /// </summary>
    [XmlType("CamDriverBroadcastType")]
    public enum CamDriverBroadcastTypeElements
    {
        NTSC=0,
        PAL=1,
    }

    [XmlType("CamDriverMode")]
    public enum CamDriverModeElements
    {
        MJPEG=0,
        MPEG2TS_SD=1,
        MPEG2TS_HD=2,
        AAC_ONLY=3,
    }

    [XmlType("CameraSetting")]
    public class CameraSettingElements
    {
        public string cameraName { get; set; } = null;
        public string cameraURL { get; set; } = null;
        public int cameraPort { get; set; }
        public bool isManual { get; set; } = false;
    }

    [XmlType("CameraView")]
    public class CameraViewElements
    {
        public CameraSettingElements setting { get; set; }
        public bool isEnableVisual { get; set; }
        public bool isEnableAudio { get; set; }
        public bool isEnablePTZControl { get; set; }
        [XmlIgnore]
        public string loginID
        {
            // decrypt from "cryptLoginID"
            get
            {
                string result = null;
                Exception exc = null;
                // decrypt func
                try
                {
                    // Any exception from decryption is traced, and the property then returns null
                    // rather than throwing.
                    result = RijndaelCrypto.Decrypt(cryptLoginID);
                    return result;
                }
                catch (Exception e1)
                {
                    exc = e1;
                    Assertions.Trace(exc.ToString());                   // Debug
                    return null;
                }
            }

            set
            {
                Exception exc = null;
                // encrypt func
                try
                {
                    // If encryption fails, the stored ciphertext is cleared to null, so the old ID
                    // is lost rather than kept.
                    cryptLoginID = RijndaelCrypto.Encrypt(value);
                }
                catch (Exception e1)
                {
                    exc = e1;
                    Assertions.Trace(exc.ToString());                   // Debug
                    cryptLoginID = null;
                }
            }
        }
        [XmlIgnore]
        // decrypt from "cryptLoginPassword"
        public string loginPassword
        {
            get
            {
                string result = null;
                Exception exc = null;
                // decrypt func
                try
                {
                    result = RijndaelCrypto.Decrypt(cryptLoginPassword);
                    return result;
                }
                catch (Exception e1)
                {
                    exc = e1;
                    Assertions.Trace(exc.ToString());                   // Debug
                    return null;
                }
            }
            set
            {
                Exception exc = null;
                // encrypt func
                try
                {
                    // A failed encryption likewise clears the stored password.
                    cryptLoginPassword = RijndaelCrypto.Encrypt(value);
                }
                catch (Exception e1)
                {
                    exc = e1;
                    Assertions.Trace(exc.ToString());                   // Debug
                    cryptLoginPassword = null;
                }
            }
        }
        /// <summary>
        /// Setting these directly, as the serializer does on load, bypasses encryption, so they
        /// must already hold ciphertext.
        /// </summary>
        [XmlElement("ID")]
        public string cryptLoginID { get; set; }
        [XmlElement("PW")]
        public string cryptLoginPassword { get; set; }
        [XmlElement("MODE")]
        public CamDriverModeElements driverMode { get; set; }
        [XmlElement("TYPE")]
        public CamDriverBroadcastTypeElements driverBroadcastType { get; set; }
    }

    [XmlRoot("CameraViewManager")]
    public class CameraViewManagerElements
    {
        /// <summary>
        /// Stays null until load succeeds; getInstance returns this field as it is.
        /// </summary>
        private static CameraViewManagerElements _inst = null;
        public static CameraViewManagerElements getInstance() { return _inst; }
        public static bool load()
        {
            CameraViewManagerElements man = null;
            const string fileName = "vcam.cam_view";
            string dirName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), 
                @"JVCCAM\JVCCAMControl");
            man = XmlFileReader.Read<CameraViewManagerElements>(Path.Combine(dirName,fileName));
            // A failed read returns false and keeps any instance from an earlier successful load.
            if(man != null)
            {
                _inst = man;
                return true;
            }
            return false;
        }
        /// <summary>
        /// As a public field, XmlSerializer writes the array as a views element holding one
        /// CameraView element per entry.
        /// </summary>
        public CameraViewElements[] views;
    }
}
