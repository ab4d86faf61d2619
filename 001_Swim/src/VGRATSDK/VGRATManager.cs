using System;
using UnityEngine;

namespace VGRATSDK
{
    /// <summary>
    /// Screen space helpers for layout info
    /// </summary>
    internal static class UIUtils
    {
        /// <summary>
        /// Returns a rectangle measured from the top-left of the screen and gives the screen size
        /// in pixels used for it. Needs a parent Canvas, and a world camera for camera-space or
        /// world-space canvases.
        /// </summary>
        internal static Rect GetScreenSpaceRect(RectTransform Transform, out float ScreenWidth, out float ScreenHeight)
        {
            Canvas canvas = Transform.GetComponentInParent<Canvas>();
            if(canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.WorldSpace)
            {
                var worldCamera = canvas.worldCamera;
                ScreenWidth = worldCamera.pixelWidth;
                ScreenHeight = worldCamera.pixelHeight;
                Vector3[] corners = new Vector3[4], screenCorners = new Vector3[2];
                Transform.GetWorldCorners(corners);
                // Corner 1 is top-left and corner 3 is bottom-right; y is flipped because Unity
                // screen y grows upward.
                screenCorners[0] = RectTransformUtility.WorldToScreenPoint(worldCamera, corners[1]);
                screenCorners[1] = RectTransformUtility.WorldToScreenPoint(worldCamera, corners[3]);

                screenCorners[0].y = worldCamera.pixelHeight - screenCorners[0].y;
                screenCorners[1].y = worldCamera.pixelHeight - screenCorners[1].y;
                return new Rect(screenCorners[0], screenCorners[1] - screenCorners[0]);
            }
            else
            {
                // Overlay canvases: position is in screen pixels already, so the size is scaled
                // and the pivot offset removed.
                Vector2 size = Vector2.Scale(Transform.rect.size, Transform.lossyScale);
                Vector2 position = new Vector2(
                Transform.position.x - Transform.pivot.x * size.x,
                Screen.height - Transform.position.y - (1.0f - Transform.pivot.y) * size.y);
                ScreenWidth = Screen.width;
                ScreenHeight = Screen.height;

                return new Rect(position, size);
            }
        }
    }


    public class ScreenInfoException : Exception
    {
        internal ScreenInfoException(string What, Exception InnerException) : base(What, InnerException)
        {
        }
    }

    /// <summary>
    /// Button type for screen layout
    /// </summary>
    [Serializable]
    public struct Button
    {
        public Rect PositionRect;
        public string Name, Id;
        public Vector2 Center;

        public static Button FromTransform(RectTransform Transform, string Name = null, string ID="")
        {
            float ScreenWidth, ScreenHeight;
            Rect ScreenRect = UIUtils.GetScreenSpaceRect(Transform, out ScreenWidth, out ScreenHeight);
            Button button = new Button();
            button.Name = Name == null ? Transform.name : Name;
            button.Id = ID;
            // Center is normalised to 0..1 of the screen size.
            button.Center = new Vector2(ScreenRect.center.x / ScreenWidth, ScreenRect.center.y / ScreenHeight);
            button.PositionRect = ScreenRect;
            return button;
        }

    }

    /// <summary>
    /// Text Box type for layout info
    /// </summary>
    [Serializable]
    public struct TextBox
    {
        public Rect PositionRect;
        public string Name, Id;
        public static TextBox FromTransform(RectTransform Transform, string Name = null, string ID = "")
        {
            float ScreenWidth, ScreenHeight;
            Rect ScreenRect = UIUtils.GetScreenSpaceRect(Transform, out ScreenWidth, out ScreenHeight);
            TextBox txtBox = new TextBox();
            txtBox.Name = Name == null ? Transform.name : Name;
            txtBox.Id = ID;
            txtBox.PositionRect = ScreenRect;
            return txtBox;
        }
    }

    /// <summary>
    /// Base class for UI Lists, Button Lists , Text box lists
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class GenericUIList<T>
    {
        /// <summary>
        /// adds item to the list
        /// </summary>
        /// <param name="Item"></param>
        /// <returns>the list itself</returns>
        public GenericUIList<T> AddItem(T Item)
        {
            // Does not store the item; it only returns the list so calls can be chained.
            return this;
        }
    }

    /// <summary>
    /// Master class for the layout
    /// </summary>
    public abstract class ScreenInfo
    {
        /// <summary>
        /// Adds item to the screen info
        /// </summary>
        /// <param name="Name">Name of the screen</param>
        /// <param name="IsCompleted">Boolean flag to check if all elements are added</param>
        public void AddScreen(string Name, bool IsCompleted)
        {

        }

        /// <summary>
        /// Creates the button list
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Count"></param>
        /// <returns></returns>
        public GenericUIList<Button> AddButtonList(string Name, int Count)
        {
            // Always returns null, so chaining AddItem on the result throws.
            return null;
        }

        /// <summary>
        /// Adds button to the master list
        /// </summary>
        /// <param name="Btn"></param>
        public void AddButton(Button Btn)
        {

        }

        /// <summary>
        /// Creates the Text box list
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Count"></param>
        /// <returns></returns>
        public GenericUIList<TextBox> AddTextBoxList(string Name, int Count)
        {
            // Always returns null, like AddButtonList.
            return null;
        }

        /// <summary>
        /// Adds text box to the master list
        /// </summary>
        /// <param name="TxtBox"></param>
        public void AddTextBox(TextBox TxtBox)
        {

        }

        public void MarkAsFailed(string FailReason)
        {

        }

        internal bool IsMarkedAsFailure()
        {
            return false;
        }

        internal string GetFailureReason()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Application Event Types
    /// </summary>
    public enum AppEventType
    {
        /// <summary>
        /// Values start at 1, and the members after this one count up from it.
        /// </summary>
        EVENT_LOAD_END = 1,
        EVENT_START,
        EVENT_STOP,
        EVENT_CUSTOM,
        EVENT_SDK
    };

    /// <summary>
    /// Log Debug Levels
    /// </summary>
    public enum LogLevel
    {
        LOGGER_TRACE = 1, // Used for message tracing
        LOGGER_DEBUG, // Used logging debug messages
        LOGGER_INFO, //Logging for information
        LOGGER_WARN, // Logging as warning
        LOGGER_ERROR // Logging as error
    }

    /// <summary>
    /// Wraper class for analytics events
    /// </summary>
    public abstract class AnalyticsEvent
    {
        /// <summary>
        /// Gets null event object. Use this if a null object is required instead of using null.
        /// </summary>
        public static AnalyticsEvent NullEvent
        {
            // Lazily creates one shared instance; not thread-guarded.
            get
            {
                if (_NullEvent == null)
                    _NullEvent = new AnalyticsEventNull();
                return _NullEvent;
            }
        }

        /// <summary>
        /// Adds a new parameter to the event. 
        /// </summary>
        /// <param name="Key">Key for the parameter</param>
        /// <param name="Value">Value for the parameter</param>
        /// <returns></returns>
        public AnalyticsEvent AddParam(string Key, string Value)
        {
            return this;
        }

        private static AnalyticsEventNull _NullEvent;

        protected AnalyticsEvent()
        {
        }

        private sealed class AnalyticsEventNull : AnalyticsEvent
        {
        }
    }

    /// <summary>
    /// Exec command result
    /// </summary>
    public struct ExecCommandResult
    {
        public int ErrorCode;
        public string Response, ErrorMessage;

        /// <summary>
        /// Message goes to Response on SUCCESS and to ErrorMessage otherwise; the unused field is
        /// empty.
        /// </summary>
        public ExecCommandResult(int ErrorCode, string Message = "")
        {
            this.ErrorCode = ErrorCode;
            if (ErrorCode == ResponseCodes.SUCCESS)
            {
                this.Response = Message;
                ErrorMessage = string.Empty;
            }
            else
            {
                Response = string.Empty;
                ErrorMessage = Message;
            }
        }

        public static ExecCommandResult Success
        {
            get
            {
                return new ExecCommandResult(ResponseCodes.SUCCESS, "Success");
            }
        }

        public static ExecCommandResult NotSupported
        {
            get
            {
                return new ExecCommandResult(ResponseCodes.ERROR_EXEC_COMMAND_NOT_SUPPORTED);
            }
        }

        public static ExecCommandResult WrongParameters
        {
            get
            {
                return new ExecCommandResult(ResponseCodes.ERROR_EXEC_COMMAND_PARAMETERS);
            }
        }
    }

    /// <summary>
    /// Exec Command Callback
    /// </summary>
    /// <param name="Command"></param>
    /// <param name="Result"></param>
    public delegate void ExecCommandCallback(string Command, ref ExecCommandResult Result);
    public delegate void GetScreenInfoCallback(ScreenInfo ScreenInfo);
    public delegate void GetPlayerProfileCallback(ref string OutProfile);

    public enum ScreenshotType
    {
        InternalCapture = 0,
        UnityAPI = 1
    }

    /// <summary>
    /// Wrapper API class
    /// </summary>
    public static class VGRAT
    {
        public static string VERSION = "2.2.4";
        public static void Initialize(string GameName, string GameRevision)
        {

        }
        public static void RegisterExecCommandListener(ExecCommandCallback Callback)
        {
        }

        public static void UnregisterExecCommandListener(ExecCommandCallback Callback)
        {
        }

        public static void RegisterGetScreenInfoListener(GetScreenInfoCallback Callback)
        {
        }

        public static void UnregisterGetScreenInfoListener(GetScreenInfoCallback Callback)
        {
        }

        public static void AddLog(LogLevel Level, string Message)
        {
        }

        public static void AddLogFormat(LogLevel Level, string Format, params object[] args)
        {
        }

        public static void RegisterGetPlayerProfileListener(GetPlayerProfileCallback Callback)
        {
        }

        public static void UnregisterGetPlayerProfileListener(GetPlayerProfileCallback Callback)
        {
        }

        public static AnalyticsEvent AddEvent(string EventName)
        {
            return AnalyticsEvent.NullEvent;
        }

        public static void AddAppEvent(AppEventType Type, int Id, string Desc, int Time)
        {
        }

        public static void AddAppEvent(AppEventType Type, int Id, string Desc)
        {
        }
        public static bool IsInitialized
        {
            get
            {
                return false;
            }
        }

        public static void SetAndroidScreenshotType(ScreenshotType Type)
        {
        }
    }
}
