/*
 * Data contracts for JSON replies from an HTTP camera, each a Result string plus a nested Data
 * object. HttpCamStatus is a bindable model of the camera's state that callers fill property by
 * property. Each setter ignores an equal value; otherwise it stores the value and raises
 * PropertyChanged with the property's name, plus notifications for values derived from it.
 * CanPanTilt combines the CameraClient's hello data with DIS, and DIS raises a notification for
 * it.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using WifiCam;
using System.Windows.Threading;

namespace WifiCam
{
    /// <summary>
    /// Reply describing the camera's capabilities. With DataContract serialization the field names
    /// are the JSON keys, and a key missing from the reply leaves its field at null, 0 or false.
    /// </summary>
    [DataContract]
    public class HttpCamHelloInfo
    {
        [DataMember]
        public string Result;
        [DataContract]
        public class HttpCamHelloInfoData
        {
            /// <summary>
            /// IsAdmin is declared as a string, not a bool, so the reply must carry it as JSON
            /// text.
            /// </summary>
            [DataMember]
            public int CamVer;
            [DataMember]
            public string FirmwareVer;
            [DataMember]
            public string IsAdmin;
            /// <summary>
            /// HasMechaPanTilt alone makes CanPanTilt return true, whatever DIS holds.
            /// </summary>
            [DataMember]
            public bool HasMechaPanTilt;
            [DataMember]
            public int MechaPanMax;
            [DataMember]
            public int MechaPanMin;
            [DataMember]
            public int MechaTiltMax;
            [DataMember]
            public int MechaTiltMin;
            [DataMember]
            public int MechaSpeedMax;
            [DataMember]
            public int MechaSpeedMin;
            [DataMember]
            public int DeciZoomMax;
            [DataMember]
            public int DeciZoomMin;
            /// <summary>
            /// HasDigitalPanTilt counts for CanPanTilt only while DIS is exactly "OFF".
            /// </summary>
            [DataMember]
            public bool HasDigitalPanTilt;
            [DataMember]
            public int DigitalXMax;
            [DataMember]
            public int DigitalXMin;
            [DataMember]
            public int DigitalYMax;
            [DataMember]
            public int DigitalYMin;
            [DataMember]
            public int DigitalDeciZoomMax;
            [DataMember]
            public int DigitalDeciZoomMin;
            [DataMember]
            public int DigitalPTZSpeedMax;
            [DataMember]
            public int DigitalPTZSpeedMin;
            [DataMember]
            public string Mpeg2tsSize;
            [DataMember]
            public string VideoSignalType;




        }
        /// <summary>
        /// Null when the reply has no Data key, which CanPanTilt treats as no pan or tilt support.
        /// </summary>
        [DataMember]
        public HttpCamHelloInfoData Data;
    }
    /// <summary>
    /// Reply with power, storage, mode and zoom status. SdcardExist and SdcardRemains are strings
    /// here, while BatteryLevel and ZoomLevel are ints.
    /// </summary>
    [DataContract]
    public class HttpCamInfo
    {
        [DataMember]
        public string Result;
        [DataContract]
        public class HttpCamInfoData
        {
            [DataMember]
            public int BatteryLevel;
            [DataMember]
            public bool AcExist;
            [DataMember]
            public string SdcardExist;
            [DataMember]
            public string SdcardRemains;
            [DataMember]
            public string CamMotion;
            [DataMember]
            public bool IsFocusAuto;
            [DataMember]
            public bool HasMotionJpegRes;
            [DataMember]
            public bool HasLpcmRes;
            [DataMember]
            public bool HasMpeg2tsRes;
            [DataMember]
            public string CamMode;
            [DataMember]
            public string CamIndexVideoFormat;
            [DataMember]
            public int ZoomLevel;
            [DataMember]
            public bool IsSleepImageSensor;
        }
        [DataMember]
        public HttpCamInfoData Data;

    }
    /// <summary>
    /// Mechanical position reply; PanPosition, TiltPosition and DeciZoomPosition have same-named
    /// int properties on HttpCamStatus.
    /// </summary>
    [DataContract]
    public class HttpCamPTZInfo
    {
        [DataMember]
        public string  Result;
        [DataContract]
        public class HttpCamPTZInfoData
        {
            [DataMember]
            public bool PantiltValid;
            [DataMember]
            public int PanPosition;
            [DataMember]
            public int TiltPosition;
            [DataMember]
            public int DeciZoomPosition;
        }
        [DataMember]
        public HttpCamPTZInfoData Data;
    }
    /// <summary>
    /// Digital position reply. Xcoord and Ycoord differ in case from HttpCamStatus.XCoord and
    /// YCoord, and the JSON keys follow the spelling used here.
    /// </summary>
    [DataContract]
    public class HttpCamDigitalPTZInfo
    {
        [DataMember]
        public string Result;
        [DataContract]
        public class HttpCamDigitalPTZInfoData
        {
            [DataMember]
            public bool Valid;
            [DataMember]
            public int Xcoord;
            [DataMember]
            public int Ycoord;
            [DataMember]
            public int DeciZoomPosition;
        }
        [DataMember]
        public HttpCamDigitalPTZInfoData Data;
    }
    /// <summary>
    /// Reply in which every Data field is a string, including FrameInRec, which HttpCamStatus holds
    /// as a bool. ShutterSpeed here differs in spelling from HttpCamStatus.ShatterSpeed.
    /// </summary>
    [DataContract]
    public class HttpCamAutoStatus
    {
        [DataMember]
        public string Result;
        [DataContract]
        public class HttpCamAutoStatusData
        {
            [DataMember]
            public string DIS;
            [DataMember]
            public string BrightnessLevel;
            [DataMember]
            public string ShutterSpeed;
            [DataMember]
            public string WhiteBalance;
            [DataMember]
            public string VideoQuality;

            [DataMember]
            public string DateRecPosition;
            [DataMember]
            public string IsDateRecSec;
            [DataMember]
            public string Tally;
            [DataMember]
            public string Light;
            [DataMember]
            public string Focus;
            [DataMember]
            public string FrameInRec;
            [DataMember]
            public string GainUp;
        }

        [DataMember]
        public HttpCamAutoStatusData Data;
    }
    /// <summary>
    /// Observable camera state for data binding. The value-type backing fields are volatile, so a
    /// write on one thread is seen by later reads on others; the string fields are plain
    /// references.
    /// </summary>
    public class HttpCamStatus:INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged through raise_PropertyChanged with this as sender. The names
        /// passed in must match property names exactly for bindings to refresh, so renaming a
        /// property means updating its string.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
        /// <summary>
        /// Camera whose HelloInfo feeds CanPanTilt; it may be null, which makes CanPanTilt false.
        /// </summary>
        CameraClient camera;
        /// <summary>
        /// FrameInRec starts true and is set through its field, so no event is raised. All other
        /// state starts at 0, false or null.
        /// </summary>
        public HttpCamStatus(CameraClient cam)
        {
            camera = cam;
            _FrameInRec = true;
        }
        /// <summary>
        /// Each setter returns early on an equal value, so writing the same value again raises no
        /// event.
        /// </summary>
        private volatile int _PanPosition;
        public int PanPosition
        {
            get { return _PanPosition; }
            set
            {
                if (_PanPosition == value) return;
                _PanPosition = value;
                NotifyPropertyChanged("PanPosition");
            }
        }
        private volatile int _TiltPosition;
        public int TiltPosition
        {
            get { return _TiltPosition; }
            set
            {
                if (_TiltPosition == value) return;
                _TiltPosition = value;
                NotifyPropertyChanged("TiltPosition");
            }
        }
        /// <summary>
        /// Also raises DeciZoomPositionD, because that property is computed from this field.
        /// </summary>
        private volatile int _DeciZoomPosition;
        public int DeciZoomPosition
        {
            get { return _DeciZoomPosition; }
            set
            {
                if (_DeciZoomPosition == value) return;
                _DeciZoomPosition = value;
                NotifyPropertyChanged("DeciZoomPosition");
                NotifyPropertyChanged("DeciZoomPositionD");
            }
        }
        /// <summary>
        /// Divides the int field by 10.0, so 35 gives 3.5 and 100 gives 10.0. It is read-only, and
        /// its change notification comes from the DeciZoomPosition setter.
        /// </summary>
        public double DeciZoomPositionD
        {
            get { return _DeciZoomPosition / 10.0; }
        }
        private volatile int _XCoord;
        public int XCoord
        {
            get { return _XCoord; }
            set 
            {
                if (_XCoord == value) return;
                _XCoord = value;
                NotifyPropertyChanged("XCoord");
            }
        }
        private volatile int _YCoord;
        public int YCoord
        {
            get { return _YCoord; }
            set 
            {
                if (_YCoord == value) return;
                _YCoord = value;
                NotifyPropertyChanged("YCoord");
            }
        }

        /// <summary>
        /// RecMode follows the same compare, store and notify pattern. Each property is updated on
        /// its own, so a reader may see one field changed before another that was set just after
        /// it.
        /// </summary>
        private volatile bool _RecMode;
        public bool RecMode
        {
            get { return _RecMode; }
            set
            {
                if (_RecMode == value) return;
                _RecMode = value;
                NotifyPropertyChanged("RecMode");

            }
        }

        /// <summary>
        /// CameraMode, RecQuality and SDMode are plain ints, and their meaning is left to the code
        /// that writes them.
        /// </summary>
        private volatile int _CameraMode;
        public int CameraMode
        {
            get { return _CameraMode; }
            set
            {
                if (_CameraMode == value) return;
                _CameraMode = value;
                NotifyPropertyChanged("CameraMode");
            }
        }

        private volatile bool _IsRecEnabled;
        public bool IsRecEnabled
        {
            get { return _IsRecEnabled; }
            set 
            {
                if (_IsRecEnabled == value) return;
                _IsRecEnabled = value;
                NotifyPropertyChanged("IsRecEnabled");

            }
        }
        private volatile int _RecQuality;
        public int RecQuality
        {
            get { return _RecQuality; }
            set
            {
                if (_RecQuality == value) return;
                _RecQuality = value;
                NotifyPropertyChanged("RecQuality");
            }
        }

        private volatile int _SDMode;
        public int SDMode
        {
            get { return _SDMode; }
            set
            {
                if (_SDMode == value) return;
                _SDMode = value;
                NotifyPropertyChanged("SDMode");
            }
        }
        /// <summary>
        /// String setters compare with ==, which compares text, so a different string instance with
        /// the same characters raises nothing; null to null also returns early.
        /// </summary>
        private string _SDRemain;
        public string SDRemain
        {
            get { return _SDRemain; }
            set
            {
                if (_SDRemain == value) return;
                _SDRemain = value;
                NotifyPropertyChanged("SDRemain");
            }
        }
        private volatile int _BatteryLevel;
        public int BatteryLevel
        {
            get { return _BatteryLevel; }
            set 
            {
                if (_BatteryLevel == value) return;
                _BatteryLevel = value;
                NotifyPropertyChanged("BatteryLevel");

            }
        }
        private volatile bool _AutoFocus;
        public bool AutoFocus
        {
            get { return _AutoFocus; }
            set
            {
                if (_AutoFocus == value) return;
                _AutoFocus = value;
                NotifyPropertyChanged("AutoFocus");

            }
        }

        /// <summary>
        /// Also raises CanPanTilt, whose result depends on whether DIS equals "OFF".
        /// </summary>
        private string _DIS;
        public string DIS
        {
            get { return _DIS; }
            set
            {
                if (_DIS == value) return;
                _DIS = value;
                NotifyPropertyChanged("DIS");
                NotifyPropertyChanged("CanPanTilt");

            }
        }

        private string _BrightnessLevel;
        public string BrightnessLevel
        {
            get { return _BrightnessLevel; }
            set
            {
                if (_BrightnessLevel == value) return;
                _BrightnessLevel = value;
                NotifyPropertyChanged("BrightnessLevel");

            }
        }

        /// <summary>
        /// ShatterSpeed is the exact name raised in the notification, so bindings must use this
        /// spelling.
        /// </summary>
        private string _ShatterSpeed;
        public string ShatterSpeed
        {
            get { return _ShatterSpeed; }
            set
            {
                if (_ShatterSpeed == value) return;
                _ShatterSpeed = value;
                NotifyPropertyChanged("ShatterSpeed");

            }
        }
        private string _WhiteBalance;
        public string WhiteBalance
        {
            get { return _WhiteBalance; }
            set
            {
                if (_WhiteBalance == value) return;
                _WhiteBalance = value;
                NotifyPropertyChanged("WhiteBalance");

            }
        }

        private string _VideoQuality;
        public string VideoQuality
        {
            get { return _VideoQuality; }
            set
            {
                if (_VideoQuality == value) return;
                _VideoQuality = value;
                NotifyPropertyChanged("VideoQuality");

            }
        }

        private string _DateRecPosition;
        public string DateRecPosition
        {
            get { return _DateRecPosition; }
            set
            {
                if (_DateRecPosition == value) return;
                _DateRecPosition = value;
                NotifyPropertyChanged("DateRecPosition");

            }
        }

        private string _IsDateRecSec;
        public string IsDateRecSec
        {
            get { return _IsDateRecSec; }
            set
            {
                if (_IsDateRecSec == value) return;
                _IsDateRecSec = value;
                NotifyPropertyChanged("IsDateRecSec");

            }
        }
        private string _Tally;
        public string Tally
        {
            get { return _Tally; }
            set
            {
                if (_Tally == value) return;
                _Tally = value;
                NotifyPropertyChanged("Tally");

            }
        }

        private string _Light;
        public string Light
        {
            get { return _Light; }
            set
            {
                if (_Light == value) return;
                _Light = value;
                NotifyPropertyChanged("Light");

            }
        }
        /// <summary>
        /// Its true starting value comes from the constructor, unlike the other bool fields, which
        /// start false.
        /// </summary>
        private volatile bool _FrameInRec;
        public bool FrameInRec
        {
            get { return _FrameInRec; }
            set 
            {
                if (_FrameInRec == value) return;
                _FrameInRec = value;
                NotifyPropertyChanged("FrameInRec");

            }
        }

        private volatile bool _IsSleep;
        public bool IsSleep
        {
            get { return _IsSleep; }
            set
            {
                if (_IsSleep == value) return;
                _IsSleep = value;
                NotifyPropertyChanged("IsSleep");

            }
        }
        /// <summary>
        /// Computed on each read. It is false if the camera, its HelloInfo or the hello Data is
        /// null. It is true with mechanical pan-tilt, or with digital pan-tilt while DIS is "OFF".
        /// The comparison is case-sensitive, so "off" gives false. It is false otherwise.
        /// </summary>
        public bool CanPanTilt
        {
            get 
            {
                if (camera == null ||
                    camera.HelloInfo == null ||
                    camera.HelloInfo.Data == null)
                {
                    return false;
                }
                else
                {
                    if (camera.HelloInfo.Data.HasMechaPanTilt ||
                        (camera.HelloInfo.Data.HasDigitalPanTilt && DIS=="OFF"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// Virtual, as is raise_PropertyChanged, so a subclass can override how notifications are
        /// delivered.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_PropertyChanged(Object value0, PropertyChangedEventArgs value1)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation. Handlers run on
            // whichever thread called the setter.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
    }
}
