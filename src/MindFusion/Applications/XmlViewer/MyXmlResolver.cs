/*
 * Subclasses XmlUrlResolver and resolves URIs exactly as the base class does, passing both
 * arguments straight through.
 */
using System.Xml;

namespace MindFusion.Applications.XmlViewer
{
    /// <summary>
    /// Custom XML resolver.
    /// </summary>
    public class MyXmlResolver : XmlUrlResolver
    {
        public override System.Uri ResolveUri(System.Uri baseUri, string relativeUri)
        {
            return base.ResolveUri(baseUri, relativeUri);
        }
    }
}
