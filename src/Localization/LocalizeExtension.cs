/*
 * A XAML markup extension that turns a message written in markup into translated text for the
 * property it sets. ProvideValue picks one outcome in order: the raw message when there is no
 * service provider or in design mode, the extension itself for shared targets, a queued later
 * lookup for messages already seen on such targets, or an immediate lookup keyed by root type and
 * element name when both exist. LocalizedStrings gives code the same lookup for fixed strings.
 */
using LocalizerDotNetAPI;
using System.Windows.Markup;
using System.Xaml;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows;

namespace MessageCenterUI.Localization;

[MarkupExtensionReturnType(typeof(string))]
internal class LocalizeExtension : MarkupExtension
{
    /// <summary>
    /// Shared by all instances: messages first met on a shared target, later used to pick which
    /// unnamed targets get a queued lookup. Entries are only ever added.
    /// </summary>
    static HashSet<string> m_deferCandidates = [];

    public LocalizeExtension()
    {
        Message = null;
    }

    public LocalizeExtension(string message)
    {
        Message = message;
    }

    public string? Message { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if (string.IsNullOrEmpty(Message))
        {
            throw new InvalidOperationException("Required property Message is invalid.");
        }

        // With no service provider there is no target to inspect, so the untranslated message is
        // returned.
        if (serviceProvider == null) return Message;

        // some cases, ie. ThumbText and ToolTip, needs to be notified when Language changes
        // these attrs can not be located through serviceProvider and need to be added to m_deferCandidates

        var targetProvider = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
        // A target of this type name has no element to name or update, so the message is recorded
        // and the extension itself is returned instead of text, leaving evaluation to a later
        // call.
        if (targetProvider?.TargetObject?.GetType().FullName == "System.Windows.SharedDp")
        {
            m_deferCandidates.Add(Message);
            return this;
        }

        var targetProperty = targetProvider?.TargetProperty as DependencyProperty;
        var targetObject = targetProvider?.TargetObject as DependencyObject;

        if (targetObject != null && DesignerProperties.GetIsInDesignMode(targetObject))
        {
            return Message;
        }

        string? lvxctx_short = (targetObject as FrameworkElement)?.Name;
        string? lvxctx_long = null;
        string? context = null;

        if (serviceProvider.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider rootobjectProvider)
        {
            lvxctx_long = rootobjectProvider.RootObject?.GetType().ToString();
        }

        // Context is built only when both parts exist, e.g. root type MessageCenterUI.MainWindow
        // and element name SearchBox give MessageCenterUI.MainWindow:SearchBox; otherwise the
        // lookup is context-free.
        if (!string.IsNullOrEmpty(lvxctx_long) && !string.IsNullOrEmpty(lvxctx_short))
        {
            context = string.Format("{0}:{1}", lvxctx_long, lvxctx_short);
        }

        // The queued lookup overwrites the property later, so the untranslated message stands only
        // until then.
        if (DeferLocalizeIfNeeded(context, Message, targetObject, targetProperty))
        {
            return Message;
        }

        string msgstr = (context == null) ? Localizer.Localize(Message) : Localizer.Localize(context, Message);
        // A null result from the localizer falls back to the source message, so this path never
        // returns null.
        msgstr ??= Message;

        return msgstr;
    }

    private bool DeferLocalizeIfNeeded(string? context, string? message,
        DependencyObject? targetObject, DependencyProperty? targetProperty)
    {
        // All four must hold: no context, a known target object and dependency property, and a
        // message recorded earlier from a shared target; message is non-empty because ProvideValue
        // rejected empty ones.
        if (string.IsNullOrEmpty(context) && targetObject != null && targetProperty != null && m_deferCandidates.Contains(message!))
        {
            // Queued on the target's dispatcher so the lookup and SetValue run later on the
            // element's own thread, not inside ProvideValue.
            targetObject?.Dispatcher?.BeginInvoke(() =>
            {
                DoDeferredLocalize(message, targetObject, targetProperty);
            });

            return true;
        }

        return false;
    }

    private void DoDeferredLocalize(string? message, DependencyObject targetObject, DependencyProperty targetProperty)
    {
        // Starts as the source text, so for an unnamed element the equality test below always
        // leads to the context-free lookup.
        string msgstr = message!;

        // need to specify the name of the control to lookup context-dependent strings
        string? name = (targetObject as FrameworkElement)?.Name;

        // get context-dependent string if control has a name (x:Name)
        if (!string.IsNullOrEmpty(name))
        {
            // The context here is a colon plus the element name, without the root type that
            // ProvideValue puts in front.
            msgstr = Localizer.Localize(":" + name, message);
        }

        // get context-independent string if context-dependent lookup fails
        if (msgstr == message)
        {
            msgstr = Localizer.Localize(message);
        }

        targetObject.SetValue(targetProperty, msgstr);
    }
}

/// <summary>
/// Code-side strings looked up with a fixed context and English source text. Expression-bodied
/// members look up again on every read, while the readonly fields are computed once at class
/// initialization and keep the language active then.
/// </summary>
public static class LocalizedStrings
{
    public static string GenericErrorTitle =>
        Localizer.Localize("MessageCenter.GenericErrorTitle", "Error");

    public static string SearchPlaceholder =>
        Localizer.Localize("MessageCenter.Search", "Search");

    public static readonly string UnreadMessage =
        Localizer.Localize("MessageCenter.Read", "Unread");

    public static string Category_Announcement =>
        Localizer.Localize("MessageCenter.Category", "Announcement");

    public static string Category_EventsAndConferences =>
        Localizer.Localize("MessageCenter.Category", "Events and Conferences");

    public static string Category_Podcast =>
        Localizer.Localize("MessageCenter.Category", "Podcasts");

    public static string Category_PowerTips =>
        Localizer.Localize("MessageCenter.Category", "Power Tips");

    public static string Category_Training =>
        Localizer.Localize("MessageCenter.Category", "Training");

    public static string Category_Updates =>
        Localizer.Localize("MessageCenter.Category", "Updates");

    public static string Category_WhatsNew =>
        Localizer.Localize("MessageCenter.Category", "What's New");

    public static string DisableMessageNotifications =>
        Localizer.Localize("MessageCenter.DisableAnnouncements", "Disable Message Notifications");

    public static string DeleteButtonAccessKey =>
        Localizer.Localize("MessageCenter.AccessKey", "d");

    public static string SettingsButtonAccessKey =>
        Localizer.Localize("MessageCenter.AccessKey", "s");

    public static readonly string AboutMenuItem =
        Localizer.Localize("MessageCenter.About", "About...");

    public static string VersionLabel =>
        Localizer.Localize("MessageCenter.VersionLabel", "Version: ");

    public static readonly string ConfirmMessageDeleteTitle =
        Localizer.Localize("MessageCenter.ConfirmMessageDeleteTitle", "Confirm Delete");

    public static readonly string ConfirmMessageDeleteMessage =
        Localizer.Localize("MessageCenter.ConfirmMessageDeleteMessage", "Are you sure you want to delete this item?");
}
