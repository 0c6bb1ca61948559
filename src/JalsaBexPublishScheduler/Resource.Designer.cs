using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace JalsaBexPublishScheduler;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
internal class Resource
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resource()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new ResourceManager("JalsaBexPublishScheduler.Resource", typeof(Resource).Assembly);
            }
            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture
    {
        get { return resourceCulture; }
        set { resourceCulture = value; }
    }

    internal static string PublishScheduler_Done
    {
        get { return ResourceManager.GetString("PublishScheduler_Done", resourceCulture); }
    }

    internal static string PublishScheduler_Failed
    {
        get { return ResourceManager.GetString("PublishScheduler_Failed", resourceCulture); }
    }

    internal static string PublishScheduler_InProgress
    {
        get { return ResourceManager.GetString("PublishScheduler_InProgress", resourceCulture); }
    }

    internal static string PublishScheduler_Publish
    {
        get { return ResourceManager.GetString("PublishScheduler_Publish", resourceCulture); }
    }

    internal static string PublishScheduler_RevitNotFound
    {
        get { return ResourceManager.GetString("PublishScheduler_RevitNotFound", resourceCulture); }
    }

    internal static string PublishScheduler_SomethingGoesWrongWithRevit
    {
        get { return ResourceManager.GetString("PublishScheduler_SomethingGoesWrongWithRevit", resourceCulture); }
    }
}
