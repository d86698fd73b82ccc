// The program's code names the bus as Notifications.NotificationsManager from its own namespace
// (renleVio), so the name Notifications stands for this library's namespace everywhere.
global using Notifications = ILVSLib.Notifications;
