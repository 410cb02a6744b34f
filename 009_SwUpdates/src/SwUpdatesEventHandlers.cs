/*
 * Declares the callback shapes for two plugin events: a notification-level change, which carries
 * only the sender, and an updates change, which also carries event details.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using QuataTec;
using PluginLib;
using System.Windows.Threading;

using FilterLib;
using GalbeNexInfo;

namespace SwUpdates
{
    public delegate void NotificationLevelChangedEventHandler(Object oSender);

    public delegate void SwUpdatesChangedEventHandler(Object oSender, SwUpdatesChangedEventArgs e);
}
