// Stands in for the phone SDK's markup compiler (the MSBuild step that turns each page's XAML into
// the partial class its code-behind expects). Compiled by RoslynCodeTaskFactory from PhoneMarkup.targets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class PhoneMarkupCompile : Task
{
    const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
    const string BlendNs = "http://schemas.microsoft.com/expression/blend/2008";
    const string CompatNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";

    // The namespaces the default XAML namespace maps to; declared empty in each generated file so
    // that a using of one the stand-in lacks still compiles.
    static readonly string[] DefaultNamespaces =
    {
        "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives",
        "System.Windows.Documents", "System.Windows.Ink", "System.Windows.Input", "System.Windows.Media",
        "System.Windows.Media.Animation", "System.Windows.Media.Effects", "System.Windows.Media.Imaging",
        "System.Windows.Media.Media3D", "System.Windows.Shapes",
    };

    // Those of Windows Runtime XAML (a part whose Framework is Windows.UI.Xaml).
    static readonly string[] WindowsRuntimeNamespaces =
    {
        "Windows.UI.Xaml", "Windows.UI.Xaml.Controls", "Windows.UI.Xaml.Controls.Primitives", "Windows.UI.Xaml.Data",
        "Windows.UI.Xaml.Documents", "Windows.UI.Xaml.Input", "Windows.UI.Xaml.Media", "Windows.UI.Xaml.Media.Animation",
        "Windows.UI.Xaml.Media.Imaging", "Windows.UI.Xaml.Shapes",
    };

    [Required] public string ProjectDir { get; set; }
    public string XamlRoot { get; set; }
    public string Framework { get; set; }
    [Required] public string AssemblyName { get; set; }
    [Required] public string OutputDir { get; set; }
    [Required] public ITaskItem[] Xaml { get; set; }
    [Output] public ITaskItem[] Generated { get; set; }
    [Output] public ITaskItem[] Resources { get; set; }

    public override bool Execute()
    {
        string root = FindRoot();
        var generated = new List<ITaskItem>();
        var resources = new List<ITaskItem>();
        foreach (ITaskItem item in Xaml)
        {
            string full = Path.GetFullPath(Path.Combine(ProjectDir, item.ItemSpec));
            string rel = item.GetMetadata("Link");
            if (string.IsNullOrEmpty(rel)) rel = Relative(root, full) ?? Relative(ProjectDir, full) ?? Path.GetFileName(full);
            var res = new TaskItem(full);
            res.SetMetadata("LogicalName", rel);
            resources.Add(res);

            if (HasHandWritten(full))
                continue;
            XDocument doc;
            try { doc = XDocument.Load(full); }
            catch (Exception e)
            {
                Log.LogWarning("{0}: not read as XAML ({1})", full, e.Message);
                continue;
            }
            string code = Generate(doc.Root, rel);
            if (code == null)
                continue;
            string outFile = Path.Combine(OutputDir, rel.Replace("..", "__") + ".g.cs");
            Directory.CreateDirectory(Path.GetDirectoryName(outFile));
            if (!File.Exists(outFile) || File.ReadAllText(outFile) != code)
                File.WriteAllText(outFile, code);
            generated.Add(new TaskItem(outFile));
        }
        Generated = generated.ToArray();
        Resources = resources.ToArray();
        return !Log.HasLoggedErrors;
    }

    string FindRoot()
    {
        if (!string.IsNullOrEmpty(XamlRoot))
            return Path.GetFullPath(Path.Combine(ProjectDir, XamlRoot));
        string app = Xaml.Select(i => Path.GetFullPath(Path.Combine(ProjectDir, i.ItemSpec)))
            .Where(f => string.Equals(Path.GetFileName(f), "App.xaml", StringComparison.OrdinalIgnoreCase))
            .OrderBy(f => f.Length).FirstOrDefault();
        if (app != null)
            return Path.GetDirectoryName(app);
        string dir = Path.Combine(ProjectDir, "src");
        if (!Directory.Exists(dir))
            return ProjectDir;
        while (Directory.GetFiles(dir).Length == 0 && Directory.GetDirectories(dir).Length == 1)
            dir = Directory.GetDirectories(dir)[0];
        return dir;
    }

    static string Relative(string root, string full)
    {
        string prefix = Path.GetFullPath(root).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        if (!full.StartsWith(prefix, StringComparison.Ordinal))
            return null;
        return full.Substring(prefix.Length).Replace('\\', '/');
    }

    static bool HasHandWritten(string xamlFile)
    {
        string dir = Path.GetDirectoryName(xamlFile);
        string stem = Path.GetFileNameWithoutExtension(xamlFile);
        return Directory.GetFiles(dir).Select(Path.GetFileName).Any(f =>
            string.Equals(f, stem + ".g.cs", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(f, stem + ".g.i.cs", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(f, stem + ".xaml.Generated.cs", StringComparison.OrdinalIgnoreCase));
    }

    string Generate(XElement root, string rel)
    {
        string cls = (string)root.Attribute(XName.Get("Class", XamlNs));
        if (string.IsNullOrEmpty(cls))
            return null;
        int dot = cls.LastIndexOf('.');
        string ns = dot < 0 ? null : cls.Substring(0, dot);
        string name = cls.Substring(dot + 1);
        bool isApp = root.Name.LocalName == "Application";

        var fields = new List<string[]>();
        if (!isApp)
            foreach (XElement child in root.Elements())
                Collect(child, false, fields);

        bool winRT = Framework == "Windows.UI.Xaml";
        string[] namespaces = winRT ? WindowsRuntimeNamespaces : DefaultNamespaces;
        var sb = new StringBuilder();
        sb.AppendLine("// <auto-generated> Written by the markup step (stubs/Markup) from " + rel + ". </auto-generated>");
        if (ns == null)
            foreach (string d in namespaces)
                sb.AppendLine("using " + d + ";");
        foreach (string d in namespaces)
            sb.AppendLine("namespace " + d + " { }");
        sb.AppendLine();
        if (ns != null)
        {
            sb.AppendLine("namespace " + ns + " {");
            foreach (string d in namespaces)
                sb.AppendLine("    using " + d + ";");
        }
        sb.AppendLine();
        sb.AppendLine("    partial class " + name + " : " + TypeOf(root) + " {");
        foreach (string[] f in fields)
            sb.AppendLine("        " + f[2] + " " + f[0] + " " + f[1] + ";");
        sb.AppendLine("        private bool _contentLoaded;");
        sb.AppendLine();
        sb.AppendLine("        [System.Diagnostics.DebuggerNonUserCodeAttribute()]");
        sb.AppendLine("        public void InitializeComponent() {");
        sb.AppendLine("            if (_contentLoaded) {");
        sb.AppendLine("                return;");
        sb.AppendLine("            }");
        sb.AppendLine("            _contentLoaded = true;");
        if (winRT)
            sb.AppendLine("            global::Windows.UI.Xaml.Application.LoadComponent(this, new System.Uri(\"ms-appx:///" + AssemblyName + "/" + rel + "\"));");
        else
            sb.AppendLine("            System.Windows.Application.LoadComponent(this, new System.Uri(\"/" + AssemblyName + ";component/" + rel + "\", System.UriKind.Relative));");
        foreach (string[] f in fields)
            sb.AppendLine("            this." + f[1] + " = ((" + f[0] + ")(this.FindName(\"" + f[1] + "\")));");
        sb.AppendLine("        }");
        sb.AppendLine("    }");
        if (ns != null)
            sb.AppendLine("}");
        return sb.ToString();
    }

    static void Collect(XElement e, bool inTemplate, List<string[]> fields)
    {
        string nsUri = e.Name.NamespaceName;
        if (nsUri == BlendNs || nsUri == CompatNs)
            return;
        bool propertyElement = e.Name.LocalName.Contains('.');
        if (!propertyElement && nsUri != XamlNs)
        {
            string name = (string)e.Attribute(XName.Get("Name", XamlNs)) ?? (string)e.Attribute("Name");
            if (!inTemplate && !string.IsNullOrEmpty(name) && !fields.Any(f => f[1] == name))
            {
                string modifier = ((string)e.Attribute(XName.Get("FieldModifier", XamlNs)) ?? "internal").ToLowerInvariant();
                fields.Add(new[] { TypeOf(e), name, modifier });
            }
            if (e.Name.LocalName.EndsWith("Template"))
                inTemplate = true;
        }
        foreach (XElement child in e.Elements())
            Collect(child, inTemplate, fields);
    }

    // clr-namespace:NS;assembly=A (or using:NS) gives a full name; the default namespace is left to
    // the usings of the generated file.
    static string TypeOf(XElement e)
    {
        string uri = e.Name.NamespaceName;
        string clrNs = null;
        if (uri.StartsWith("clr-namespace:"))
            clrNs = uri.Substring("clr-namespace:".Length).Split(';')[0];
        else if (uri.StartsWith("using:"))
            clrNs = uri.Substring("using:".Length);
        return clrNs == null ? e.Name.LocalName : "global::" + clrNs.Trim() + "." + e.Name.LocalName;
    }
}
