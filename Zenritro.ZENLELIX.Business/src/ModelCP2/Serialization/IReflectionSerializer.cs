/*
 * Internal contract that turns an object into an XmlNode of a given document, with an optional
 * root flag, password and next node name.
 */
using System;
using System.Xml;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Serialization
{
    interface IReflectionSerializer
    {
        XmlNode SerializeRecursive(XmlDocument xml, object source, bool isRoot = false, String password = null, String nextNodeName = null);
    }
}
