using System;

namespace ILVSLib
{
    /// <summary>
    /// Kinds of notification clients; a message names the kinds it is meant for.
    /// </summary>
    [Flags]
    public enum NotificationClientClass
    {
        None = 0,
        Sheet = 1,
        IOperationMode = 2,
        ProjectView = 4,
        All = Sheet | IOperationMode | ProjectView
    }

    /// <summary>
    /// A listener of the notification bus (ILVSLib.Notifications.NotificationsManager).
    /// </summary>
    public interface INotificationClient
    {
        Guid NtfctnClientId { get; }
        /// <summary>
        /// The group (project) the client belongs to; Guid.Empty listens to every group.
        /// </summary>
        Guid NtfctnGroupId { get; }
        NotificationClientClass NtfctnClass { get; }
        bool HandleNotification(INotificationMessage message);
    }

    public interface INotificationMessage
    {
        /// <summary>
        /// The group (project) the message is for; Guid.Empty is every group.
        /// </summary>
        Guid GroupId { get; }
        NotificationClientClass TargetClass { get; }
        object Data { get; }
    }

    public abstract class NotificationMessage : INotificationMessage
    {
        protected NotificationMessage(Guid groupId, NotificationClientClass targetClass, object data)
        {
            GroupId = groupId;
            TargetClass = targetClass;
            Data = data;
        }

        public Guid GroupId { get; private set; }
        public NotificationClientClass TargetClass { get; private set; }
        public object Data { get; set; }
    }

    #region Project domain

    public enum ProjectDomainNotificationCode
    {
        Save,
        Close,
        SaveDrawing
    }

    /// <summary>
    /// Project data events (save, close), for every client of the project.
    /// </summary>
    public class ProjectDomainNotificationMessage : NotificationMessage
    {
        public ProjectDomainNotificationMessage(ProjectDomainNotificationCode code, Guid projId, object data)
            : base(projId, NotificationClientClass.All, data)
        {
            Code = code;
        }

        public ProjectDomainNotificationCode Code { get; private set; }
        public Guid ProjId { get { return GroupId; } }
    }

    #endregion

    #region Project view

    public enum ProjectViewNotificationCode
    {
        SheetActivated,
        InitSheet,
        ActiveDocument_BeforeClose,
        RefreshMeasurement,
        RefreshCalloutMeasurement,
        MsrmntVisibilityChange,
        DeletingMeasurement,
        FocusToNode,
        InitializeLayout,
        OperationInProgress
    }

    /// <summary>
    /// Project window events, for every client of the project.
    /// </summary>
    public class ProjectViewNotificationMessage : NotificationMessage
    {
        public ProjectViewNotificationMessage(ProjectViewNotificationCode code, Guid projId, object data)
            : base(projId, NotificationClientClass.All, data)
        {
            Code = code;
        }

        public ProjectViewNotificationCode Code { get; private set; }
        public Guid ProjId { get { return GroupId; } }
    }

    #endregion

    #region Sheet

    /// <summary>
    /// What a sheet must do; one message may carry several.
    /// </summary>
    [Flags]
    public enum SheetNotificationMessageCode
    {
        None = 0,
        MeasurementSettingsChanged = 1 << 0,
        StopCommand = 1 << 1,
        RollbackChanges = 1 << 2,
        SheetCloseAndSaveChanges = 1 << 3,
        ButtonsChanged = 1 << 4,
        LoadDoc = 1 << 5,
        HighlightMsrmntInstance = 1 << 6,
        HighLightFigure = 1 << 7,
        ScaleChanged = 1 << 8,
        RotationAngleChanged = 1 << 9,
        ShowOriginAxes = 1 << 10,
        ShowScaleDimensions = 1 << 11,
        BackgroundColorChanged = 1 << 12,
        LoadDocBW = 1 << 13,
        SheetTitleChanged = 1 << 14,
        Regenerate = 1 << 15
    }

    /// <summary>
    /// What happened to a sheet (announcements, no request).
    /// </summary>
    public enum DrawingNotificationCode
    {
        None,
        SheetOpening,
        SheetActivated
    }

    /// <summary>
    /// A message to the project's sheets. SheetSpec (bririzoMediatorLib.SheetSpecNtfMsg) narrows
    /// it to some sheets; Data carries "Key=Value;..." arguments of the codes that need them.
    /// </summary>
    public class SheetNotificationMessage : NotificationMessage
    {
        public SheetNotificationMessage(SheetNotificationMessageCode code, Guid projId, object sheetSpec, object data = null)
            : base(projId, NotificationClientClass.Sheet, data)
        {
            Code = code;
            SheetSpec = sheetSpec;
        }

        public SheetNotificationMessage(DrawingNotificationCode drawingCode, Guid projId, object sheetSpec)
            : base(projId, NotificationClientClass.Sheet, null)
        {
            DrawingCode = drawingCode;
            SheetSpec = sheetSpec;
        }

        public SheetNotificationMessageCode Code { get; private set; }
        public DrawingNotificationCode DrawingCode { get; private set; }
        public object SheetSpec { get; private set; }
        public Guid ProjId { get { return GroupId; } }
        /// <summary>
        /// With LoadDoc: the sheet's drawing was replaced, so the sheet loads as new.
        /// </summary>
        public bool ReplacingDrawing { get; set; }
    }

    #endregion

    #region Notification manager

    public enum NotificationManagerNotificationCode
    {
        ClientAdded,
        RemovingClient,
        RemoveFromListenersAndDispose
    }

    /// <summary>
    /// Sent by the bus to one client (Data) about its own registration.
    /// </summary>
    public class NotificationManagerNotificationMessage : NotificationMessage
    {
        public NotificationManagerNotificationMessage(NotificationManagerNotificationCode code, INotificationClient client)
            : base(Guid.Empty, NotificationClientClass.All, client)
        {
            Code = code;
        }

        public NotificationManagerNotificationCode Code { get; private set; }
    }

    #endregion

    #region Application

    public enum ApplicationNotificationCode
    {
        /// <summary>
        /// Sheets set their undo button from their actions list.
        /// </summary>
        Linuxtest
    }

    /// <summary>
    /// Application-wide message, for every client of every project.
    /// </summary>
    public class ApplicationNotificationMessage : NotificationMessage
    {
        public ApplicationNotificationMessage(ApplicationNotificationCode code, object data = null)
            : base(Guid.Empty, NotificationClientClass.All, data)
        {
            Code = code;
        }

        public ApplicationNotificationCode Code { get; private set; }
    }

    #endregion

    /// <summary>
    /// Short-hands for common notifications.
    /// </summary>
    public static class Notify
    {
        /// <summary>
        /// Asks the project's sheets to set their buttons again.
        /// </summary>
        public static void SetButtons(Guid projGID)
        {
            Notifications.NotificationsManager.SendNotification(new SheetNotificationMessage(SheetNotificationMessageCode.ButtonsChanged, projGID, null));
        }
    }
}
