/*
 * Maps objects of type T to XML and back by reflection. SerializeClassToNodeAttribute on a class
 * turns it into an element. SerializeToAttributeAttribute, SerializeToCDataAttribute and
 * SerializeToNodeAttribute on its properties turn them into XML attributes, base64 CDATA children
 * or nested elements, each only when its Format matches the serializer's. Serialize drives ToNode
 * and Deserialize drives ToObject; both recurse into nested types by building a
 * ReflectionSerializer for that type and invoking its private method of the same name. ToNode can
 * fold a node's children into one StringCrypt CDATA section, which ToObject decrypts or, lacking a
 * password, keeps as ciphertext on the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml;
using iSET.Client.BussinesLogic;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Serialization
{
    /// <summary>
    /// Force the XML serializer to use reflection to stringify the class state. 
    /// </summary>
    /// <typeparam name="T">Any class that declares itself and/or its properties as <see cref="SerializeToAttributeAttribute"/>, <see cref="SerializeToCDataAttribute"/> or <see cref="SerializeToNodeAttribute"/></typeparam>
    public class ReflectionSerializer<T> : ISerializer<T> where T : new()
    {
        /// <summary>
        /// Every mapping attribute is tested against this with (attribute.Format &amp; Format) ==
        /// Format, which holds only when the attribute carries all bits of this value. So an
        /// attribute marked for formats X and Y matches a serializer of format X, while one marked
        /// only X is skipped by a serializer whose format combines X and Y. Nested serializers
        /// created in ToNode and ToObject receive the same value.
        /// </summary>
        private ReflectionSerializationFormat _format;
        /// <summary>
        /// When false, ToNode never runs StringCrypt even with a password, and
        /// getEncryptionPasswordFromTypeInstance returns an empty string. ToObject then neither
        /// treats the root's class-level encryption attribute as encrypted state nor flags
        /// properties for decrypting nested objects.
        /// </summary>
        private bool _useEncryption;

        /// <summary>
        /// FORTIFY - If the reflexion serializer is in pro mode, there is high probability of source code abuse. Making it use
        /// encryption.
        /// </summary>
        /// <param name="format"></param>
        /// <param name="useEncryption"></param>
        public ReflectionSerializer(ReflectionSerializationFormat format, bool useEncryption = true)
        {
            // Nested serializers are created by Activator.CreateInstance with exactly these two
            // arguments, because Activator does not fill in the optional default; changing this
            // parameter list breaks the recursion in ToNode and ToObject.
            Format = format;
            UseEncryption = useEncryption;
        }

        /// <summary>
        /// Only the constructor assigns these wrappers, so a serializer's format and encryption
        /// switch stay fixed for its lifetime.
        /// </summary>
        private ReflectionSerializationFormat Format { get { return _format; } set { _format = value; } }

        /// <summary>
        /// Read by every encryption decision in ToNode, ToObject and
        /// getEncryptionPasswordFromTypeInstance.
        /// </summary>
        private bool UseEncryption { get { return _useEncryption; } set { _useEncryption = value; } }

        /// <summary>
        /// De-serialize the reflection object, no Database operation is performed.
        /// </summary>
        /// <param name="source">The inner XML of the node to de-serialize</param>
        /// <param name="password">The password is required if the object has to be encrypted after serialization, or has been encrypted</param>
        /// <returns>A C# object</returns>
        public T Deserialize(string source, string password = null)
        {
            // Both cultures are saved so the finally block can restore them even when parsing or
            // decryption throws; without the restore, the caller's thread would keep the invariant
            // culture after this call.
            CultureInfo lastCultureInfo = Thread.CurrentThread.CurrentCulture,
                lastUiCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // With the invariant culture, values written by ToString during Serialize and read
                // back by the Parse and TryParse calls in SetPropertyFromString share one decimal
                // separator and date layout whatever the machine's regional settings. For example
                // a decimal one and a half is written as 1.5, not 1,5.
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                // LoadXml throws XmlException for malformed input before any object is built.
                var document = new XmlDocument();
                document.LoadXml(source);
                // The document must have exactly one child. An XML declaration or a comment before
                // the root element counts as a child, so source text beginning with an xml
                // declaration is rejected, while the output of Serialize, which has none, passes.
                if (document.ChildNodes.Count != 1)
                {
                    throw new InvalidOperationException(Strings.ReflectionSerializerMissingSingleChildNode);
                }
                // dettachNamespaces true marks this as the root call, the only one in which
                // ToObject looks at T's class-level SerializeEncryptedAttribute. The password is
                // handed unchanged to every nested ToObject call for complex properties.
                return (T)ToObject(document, document.ChildNodes[0], password, dettachNamespaces: true);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = lastCultureInfo;
                Thread.CurrentThread.CurrentUICulture = lastUiCultureInfo;
            }
        }

        /// <summary>
        /// Serialize the reflection object, no Database operation is performed.
        /// </summary>
        /// <param name="source">The object to serialize</param>
        /// <returns>the inner XML of the node to serialize</returns>
        public string Serialize(T source)
        {
            // Same culture save and restore as in Deserialize, so ToString on numbers and dates
            // writes the invariant form.
            CultureInfo lastCultureInfo = Thread.CurrentThread.CurrentCulture,
                lastUiCultureInfo = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                var document = new XmlDocument();
                // usePristineXml is true only here, so only the root object has its class-level
                // SerializeEncryptedAttribute checked and its own password property read; nested
                // objects get their password from getEncryptionPasswordFromTypeInstance instead.
                document.AppendChild(ToNode(document, source, usePristineXml: true));
                // OuterXml of a document with no declaration is just the root element, which is
                // the form Deserialize requires.
                return document.OuterXml;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = lastCultureInfo;
                Thread.CurrentThread.CurrentUICulture = lastUiCultureInfo;
            }
        }

        /// <summary>
        /// NoInlining keeps MethodInfo.GetCurrentMethod() inside this method reporting ToNode
        /// itself. The recursion looks that name up on the nested serializer type with
        /// GetMethod(name, Instance | NonPublic), which throws AmbiguousMatchException if a second
        /// private instance method named ToNode is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlNode ToNode(XmlDocument document, T obj, bool usePristineXml = false, string encryptionPassword = null, string nameOverrideIfNoAttribute = null)
        {
            // Stays null when obj is null or T lacks SerializeClassToNodeAttribute; with no
            // password such a null is returned, and the single-object branch of the caller then
            // appends nothing.
            XmlNode node = null;
            if (obj != null)
            {
                // inherit: false means the attribute must be declared on T itself; an attribute
                // only on a base class leaves T without a node.
                var nodeAttributes = typeof(T).GetCustomAttributes(typeof(SerializeClassToNodeAttribute), inherit: false);
                if (nodeAttributes.Length > 0)
                {
                    var nodeAttribute = (SerializeClassToNodeAttribute)nodeAttributes[0];
                    // Element name: a non-empty nameOverrideIfNoAttribute wins, then the
                    // attribute's Name, then T's type name. List items are written with no
                    // override, so each item is named by its class. A single nested object gets
                    // the property's node name, which is the name ToObject later selects.
                    node = document.CreateNode(XmlNodeType.Element,
                                               !string.IsNullOrEmpty(nameOverrideIfNoAttribute) ?
                                               nameOverrideIfNoAttribute :
                                               string.IsNullOrEmpty(nodeAttribute.Name) ? typeof(T).Name : nodeAttribute.Name,
                                               string.Empty);

                    // Initialize boolean to check data encryption
                    bool isEncrypted = false;

                    // Apply whole encryption if the object has proper attribute and the object is not already encrypted
                    if (usePristineXml)
                    {
                        // Only the root call checks the class-level encryption attribute; nested
                        // calls arrive with usePristineXml false.
                        var encryptedNodeAttributes = typeof(T).GetCustomAttributes(typeof(SerializeEncryptedAttribute), inherit: false);
                        if (encryptedNodeAttributes.Length > 0)
                        {
                            SerializeEncryptedAttribute encryptedNodeAttribute = (SerializeEncryptedAttribute)encryptedNodeAttributes[0];
                            if ((encryptedNodeAttribute.Format & Format) == Format)
                            {
                                // object should be encrypted !
                                var persistentObject = obj as PersistentObject;
                                // The object must derive from PersistentObject because
                                // IsAlreadyEncrypted is read from it; any other type marked for
                                // whole-object encryption fails with InvalidCastException.
                                if (persistentObject == null)
                                {
                                    throw new InvalidCastException(string.Format(Strings.ReflectionSerializerBadInheritenceForObjectEncryption, typeof(T).Name, typeof(PersistentObject).Name));
                                }
                                // An object that already holds ciphertext keeps it. isEncrypted
                                // makes the end of this method replace the children with the
                                // stored value and return before the StringCrypt step, so that
                                // value is not encrypted a second time.
                                isEncrypted = persistentObject.IsAlreadyEncrypted;
                                if (!persistentObject.IsAlreadyEncrypted)
                                {
                                    // use encrytion property key to encrypt
                                    var encryptedValuePropertyInfos = typeof(T).GetProperties();
                                    // Linear search for the property named by
                                    // EncryptionPasswordPropertyName. If none matches, or its
                                    // value is null, encryptionPassword keeps the value passed in,
                                    // which from Serialize is null, and the node is written
                                    // unencrypted.
                                    foreach (PropertyInfo testAttributePropertyInfo in encryptedValuePropertyInfos)
                                    {
                                        if (testAttributePropertyInfo.Name.Equals(nodeAttribute.EncryptionPasswordPropertyName))
                                        {
                                            var encId = testAttributePropertyInfo.GetValue(obj);
                                            if (encId == null)
                                            {
                                                // No password set. Nothing to do
                                                break;
                                            }
                                            // The value's ToString becomes the password, so any
                                            // property type works; a Guid key, for example, is
                                            // used in its string form.
                                            encryptionPassword = encId.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Add attributes
                    var propertyInfos = typeof(T).GetProperties();
                    // Each property is checked for all three mapping attributes independently, so
                    // a property carrying two of them is written twice. GetProperties returns
                    // public properties in no guaranteed order and output order follows it, but
                    // ToObject finds children by name, so order does not matter on reading.
                    foreach (PropertyInfo propertyInfo in propertyInfos)
                    {
                        var propertiesAttributes = propertyInfo.GetCustomAttributes(typeof(SerializeToAttributeAttribute), inherit: false);
                        if (propertiesAttributes.Length > 0)
                        {
                            var propertiesAttribute = (SerializeToAttributeAttribute)propertiesAttributes[0];
                            if ((propertiesAttribute.Format & Format) == Format)
                            {
                                // Written through ToString under the invariant culture, with null
                                // becoming an empty string. On reading, SetPropertyFromString
                                // turns an empty string into null for a Nullable property and
                                // keeps it empty for a string property. It throws for a
                                // non-nullable int, since TryParse of an empty string fails.
                                var value = propertyInfo.GetValue(obj);
                                var attribute = document.CreateAttribute(string.IsNullOrEmpty(propertiesAttribute.Name) ? propertyInfo.Name : propertiesAttribute.Name);
                                attribute.Value = value != null ? value.ToString() : string.Empty;
                                // Attributes are not child nodes, so the whole-node encryption at
                                // the end never covers them: they stay readable on the element,
                                // and ToObject reads them straight from the element even in
                                // encrypted state.
                                node.Attributes.Append(attribute);
                            }
                        }

                        // Add cDatas
                        var cDatasAttributes = propertyInfo.GetCustomAttributes(typeof(SerializeToCDataAttribute), inherit: false);
                        if (cDatasAttributes.Length > 0)
                        {
                            var cDatasAttribute = (SerializeToCDataAttribute)cDatasAttributes[0];
                            if ((cDatasAttribute.Format & Format) == Format)
                            {
                                string cDatasNodeName = string.IsNullOrEmpty(cDatasAttribute.Name) ? propertyInfo.Name : cDatasAttribute.Name;
                                var value = propertyInfo.GetValue(obj);

                                // Let the object encrypt itself manually. By calling its setValueAsEncryptedString method.
                                bool bypassEncryptionInCDatas = false;
                                // For a PersistentObject value, IsAlreadyEncrypted is looked up on
                                // the declared property type, which must therefore expose that
                                // property.
                                if (value is PersistentObject)
                                {
                                    bypassEncryptionInCDatas = (bool)propertyInfo.PropertyType.GetProperty("IsAlreadyEncrypted").GetValue(value);
                                }
                                if (bypassEncryptionInCDatas)
                                {
                                    // An already encrypted value is written as its stored
                                    // ciphertext in a CDATA section placed directly under the
                                    // node, not inside an element named after the property. The
                                    // property type's own SerializeClassToNodeAttribute, which
                                    // must be present, names the property that holds the
                                    // ciphertext.
                                    var dataNode = document.CreateNode(XmlNodeType.CDATA, cDatasNodeName, string.Empty);
                                    dataNode.Value = GetEncryptedValueFromObject(((SerializeClassToNodeAttribute)propertyInfo.PropertyType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), inherit: false)[0]).EncryptedValuePropertyName, value);
                                    node.AppendChild(dataNode);
                                }
                                else
                                {
                                    // CDatas should be nested. memorize serialize node (applicable only for simple value property types).
                                    var cDatasSubNode = document.CreateNode(XmlNodeType.CDATA, cDatasNodeName, string.Empty);
                                    // A null value leaves the CDATA value unset, so the emptiness
                                    // check below writes the element with no children.
                                    if (value != null)
                                    {
                                        // -- special case for bytes
                                        if (value is byte[])
                                        {
                                            // Byte arrays are written as plain base64 with no
                                            // BinaryFormatter framing; for example bytes 1, 2, 3
                                            // become AQID. ToObject tests for byte[] the same way
                                            // and decodes with Convert.FromBase64String.
                                            cDatasSubNode.Value = Convert.ToBase64String((byte[])value);
                                        }
                                        else
                                        {
                                            using (var stream = new MemoryStream())
                                            {
                                                // Any other value goes through BinaryFormatter,
                                                // which needs its runtime type to be serializable,
                                                // and the stream is then base64 encoded. ToObject
                                                // reads it back through DeclaredTypeBinder, so the
                                                // runtime type must be reachable from the declared
                                                // property type.
                                                BinaryFormatter formatter = new BinaryFormatter();
                                                formatter.Serialize(stream, value);
                                                cDatasSubNode.Value = Convert.ToBase64String(stream.GetBuffer());
                                            }
                                        }
                                    }
                                    var cDatasMainNode = document.CreateNode(XmlNodeType.Element, cDatasNodeName, string.Empty);
                                    // An empty value, such as an empty byte array, leaves the
                                    // element childless. ToObject then keeps whatever the
                                    // parameterless constructor gave the property, so an empty
                                    // array comes back as an empty array only if the constructor
                                    // sets one.
                                    if (!string.IsNullOrEmpty(cDatasSubNode.Value))
                                    {
                                        cDatasMainNode.AppendChild(cDatasSubNode);
                                    }
                                    node.AppendChild(cDatasMainNode);
                                }
                            }
                        }

                        // Add objects
                        var nodesAttributes = propertyInfo.GetCustomAttributes(typeof(SerializeToNodeAttribute), inherit: false);
                        if (nodesAttributes.Length > 0)
                        {
                            var nodesAttribute = (SerializeToNodeAttribute)nodesAttributes[0];
                            if ((nodesAttribute.Format & Format) == Format)
                            {
                                // The property element is created up front, but only the branches
                                // that decide to write it append it to node.
                                var proprty = document.CreateNode(XmlNodeType.Element, string.IsNullOrEmpty(nodesAttribute.Name) ? propertyInfo.Name : nodesAttribute.Name, string.Empty);

                                // ReferenceOnly writes just the key named by the type's
                                // ReferentialPropertyAttribute as an XML attribute of the property
                                // element. If the value or its key is null, or the type has no
                                // such attribute, nothing is written. ToObject then leaves the
                                // property unset, because it acts only when exactly one element is
                                // found.
                                if (nodesAttribute.ReferenceOnly == true)
                                {
                                    // Only serialize a reduced part of the object, based on reference attribute mark

                                    var value = propertyInfo.GetValue(obj);
                                    if (value != null)
                                    {
                                        var type = propertyInfo.PropertyType;
                                        if (type.IsGenericType)
                                        {
                                            // For a generic property type the first type argument
                                            // supplies the ReferentialPropertyAttribute.
                                            type = type.GenericTypeArguments[0];
                                        }
                                        // Extract List type and proceed
                                        var referentialPropertyAttributes = type.GetCustomAttributes(typeof(ReferentialPropertyAttribute), inherit: false);
                                        if (referentialPropertyAttributes.Length > 0)
                                        {
                                            var referentialAttribute = (ReferentialPropertyAttribute)referentialPropertyAttributes[0];
                                            var referentialPropertyInfos = type.GetProperties();
                                            foreach (var referentialPropertyInfo in referentialPropertyInfos)
                                            {
                                                if (referentialPropertyInfo.Name.Equals(referentialAttribute.Name))
                                                {
                                                    var val = referentialPropertyInfo.GetValue(value);
                                                    if (val != null)
                                                    {
                                                        var attribute = document.CreateAttribute(referentialAttribute.Name);
                                                        attribute.Value = val.ToString();
                                                        proprty.Attributes.Append(attribute);
                                                        node.AppendChild(proprty);
                                                    }
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    var type = propertyInfo.PropertyType;

                                    // SimpleStringOnly writes the value's invariant string as
                                    // element text; InnerText escapes markup characters, and the
                                    // element is written even when the value is null.
                                    if (nodesAttribute.SimpleStringOnly == true)
                                    {
                                        // Write an empty <NODENAME /> node if the value instance of the property is null
                                        var val = propertyInfo.GetValue(obj);
                                        if (val != null)
                                        {
                                            // For example an int 42 becomes an element whose text
                                            // is 42, which ToObject passes as 42 to
                                            // SetPropertyFromString.
                                            proprty.InnerText = Convert.ToString(val, CultureInfo.InvariantCulture);
                                        }
                                        node.AppendChild(proprty);
                                    }
                                    else
                                    {
                                        // do not cast as a complete serializeable class
                                        Type basicType;
                                        // A generic property is treated as a list whose single
                                        // type argument is the element type. That element type,
                                        // not the list, must carry SerializeClassToNodeAttribute.
                                        if (type.IsGenericType)
                                        {
                                            basicType = type.GenericTypeArguments[0];
                                        }
                                        else
                                        {
                                            basicType = type;
                                        }
                                        // Without that attribute the nested type cannot be mapped,
                                        // and serialization throws with the property and type
                                        // names.
                                        var classAttributes = basicType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), inherit: false);
                                        if (classAttributes.Length > 0)
                                        {
                                            // The property is indeed seriablisable and the type of it have to be instancied via a different
                                            // object
                                            var serializeClassToNodeAttribute = (SerializeClassToNodeAttribute)classAttributes[0];
                                            // A serializer for the nested type is built at run
                                            // time with this serializer's format and encryption
                                            // switch, and its private ToNode is invoked by
                                            // reflection. Each nesting level therefore applies the
                                            // same rules to its own type.
                                            Type serializerType = typeof(ReflectionSerializer<>).MakeGenericType(basicType);
                                            object serializer = Activator.CreateInstance(serializerType, Format, UseEncryption);

                                            // Serialize the node and recurse
                                            XmlNode node2 = null;
                                            if (type.IsGenericType)
                                            {
                                                var obj2 = propertyInfo.GetValue(obj);

                                                // A null list property is not an IList, so it fails
                                                // here as well; list properties must hold an
                                                // instance when serialized.
                                                if (!(obj2 is IList))
                                                {
                                                    throw new InvalidOperationException(Strings.ReflectionSerializerMissingListAsASingleGeneric);
                                                }
                                                var objList = (IList)obj2;
                                                if (objList == null)
                                                {
                                                    // Will become a nasty problem if a variable is not initialized as a list in project classes
                                                    throw new ArgumentNullException(string.Format(Strings.ReflectionSerializerVariableIsntSetAsAList, propertyInfo.Name, type.Name));
                                                }
                                                if (objList.Count > 0)
                                                {
                                                    // serialize a list
                                                    foreach (var ox in objList)
                                                    {
                                                        // The element type must expose a bool
                                                        // IsAlreadyEncrypted property, since the unboxing
                                                        // cast needs a non-null bool.
                                                        bool objIsEncrypted = (bool)basicType.GetProperty("IsAlreadyEncrypted").GetValue(ox);
                                                        // Items that already hold ciphertext need no
                                                        // password. The others take one from the list
                                                        // property's SerializeEncryptedAttribute and the
                                                        // item's password property, and an empty result
                                                        // leaves the item unencrypted.
                                                        string instanceEncryptionPassword = objIsEncrypted ? String.Empty : this.getEncryptionPasswordFromTypeInstance(propertyInfo, basicType, ox);
                                                        MethodInfo methodInfo = serializerType.GetMethod(MethodInfo.GetCurrentMethod().Name, BindingFlags.Instance /* Instance */ | BindingFlags.NonPublic /* not public */);
                                                        // Items are serialized with usePristineXml false and
                                                        // no name override, so each is named by its class
                                                        // and its encryption depends only on the password
                                                        // passed here.
                                                        node2 = (XmlNode)methodInfo.Invoke(serializer, new object[] { document, ox, false, instanceEncryptionPassword, null });
                                                        // The nested call never sees the item's
                                                        // IsAlreadyEncrypted, because usePristineXml is
                                                        // false there, so the stored ciphertext replaces the
                                                        // item's children here. Children are removed from
                                                        // the last index down so the remaining indexes stay
                                                        // valid while removing.
                                                        if (objIsEncrypted)
                                                        {
                                                            var cDatasSubNode = document.CreateNode(XmlNodeType.CDATA, node2.Name, string.Empty);
                                                            cDatasSubNode.Value = GetEncryptedValueFromObject(serializeClassToNodeAttribute.EncryptedValuePropertyName, ox);
                                                            for (int i = node2.ChildNodes.Count - 1; i >= 0; i--)
                                                            {
                                                                node2.RemoveChild(node2.ChildNodes[i]);
                                                            }
                                                            node2.AppendChild(cDatasSubNode);
                                                        }
                                                        // Add to XML
                                                        proprty.AppendChild(node2);
                                                    }
                                                    node2 = proprty; // Root element is actually not the item itself, but the list node (state as <PROPERTYNAME>...</PROPERTYNAME>)
                                                }
                                                else
                                                {
                                                    // An empty list still yields an empty property
                                                    // element; ToObject accepts it and adds no items.
                                                    node2 = document.CreateNode(XmlNodeType.Element,
                                                                                string.IsNullOrEmpty(nodesAttribute.Name) ? propertyInfo.Name : nodesAttribute.Name,
                                                                                string.Empty);
                                                    // serialize an void list. But still serialize node
                                                }
                                            }
                                            else
                                            {
                                                // A null single object writes nothing: node2 stays
                                                // null and is not appended.
                                                var val = propertyInfo.GetValue(obj);
                                                if (val != null)
                                                {
                                                    bool objIsEncrypted = (bool)basicType.GetProperty("IsAlreadyEncrypted").GetValue(val);
                                                    string instanceEncryptionPassword = objIsEncrypted ? String.Empty : this.getEncryptionPasswordFromTypeInstance(propertyInfo, basicType, val);

                                                    // Serialize the node and recurse
                                                    MethodInfo methodInfo = serializerType.GetMethod(MethodInfo.GetCurrentMethod().Name, BindingFlags.Instance /* Instance */ | BindingFlags.NonPublic /* not public */);
                                                    // The property's node name is passed as the override
                                                    // so the nested element carries the property name;
                                                    // the same ciphertext replacement as for list items
                                                    // follows when the object is already encrypted.
                                                    node2 = (XmlNode)methodInfo.Invoke(serializer, new object[] { document, val, false, instanceEncryptionPassword, (string.IsNullOrEmpty(nodesAttribute.Name) ? propertyInfo.Name : nodesAttribute.Name) });
                                                    if (objIsEncrypted)
                                                    {
                                                        var cDatasSubNode = document.CreateNode(XmlNodeType.CDATA, node2.Name, string.Empty);
                                                        cDatasSubNode.Value = GetEncryptedValueFromObject(serializeClassToNodeAttribute.EncryptedValuePropertyName, val);
                                                        for (int i = node2.ChildNodes.Count - 1; i >= 0; i--)
                                                        {
                                                            node2.RemoveChild(node2.ChildNodes[i]);
                                                        }
                                                        node2.AppendChild(cDatasSubNode);
                                                    }
                                                }
                                            }
                                            if (node2 != null)
                                            {
                                                node.AppendChild(node2);
                                            }
                                        }
                                        else
                                        {
                                            // try to serialize the property if its uses system data types
                                            throw new InvalidOperationException(
                                                string.Format(Strings.ReflectionSerializerMissingClassAttributeOnObjectToSerialize,
                                                              propertyInfo.Name,
                                                              basicType.Name));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // If the object is already encrypted, its encrypted value becomes the content of the node
                    if (isEncrypted == true)
                    {
                        // Only the root reaches this with isEncrypted true. The children built
                        // above are dropped in favour of the stored ciphertext while the XML
                        // attributes stay. The early return skips the StringCrypt step below.
                        var innerXml = GetEncryptedValueFromObject(nodeAttribute.EncryptedValuePropertyName, obj);
                        // Now change the content of the node contained by the child nodes
                        for (int i = node.ChildNodes.Count - 1; i >= 0; i--)
                        {
                            node.RemoveChild(node.ChildNodes[i]);
                        }
                        node.AppendChild(document.CreateCDataSection(innerXml));
                        return node;
                    }
                }
            }
            // At the end, once all data persisted in object, encrypt the node if an encryption password is known
            if (!string.IsNullOrEmpty(encryptionPassword))
            {
                // A password alone is not enough: with UseEncryption false the node is returned in
                // plain form. Otherwise the whole inner XML, nested elements included, becomes one
                // ciphertext string, so nested objects already encrypted with their own password
                // are encrypted again inside it.
                if (UseEncryption == true)
                {
                    // Perform whole encryption of the result node
                    var encryptedInnerXml = StringCrypt.Encrypt(node.InnerXml, encryptionPassword);

                    // Now change the content of the node contained by the child nodes
                    for (int i = node.ChildNodes.Count - 1; i >= 0; i--)
                    {
                        node.RemoveChild(node.ChildNodes[i]);
                    }
                    // ToObject expects exactly this shape for an encrypted state: one CDATA child
                    // and no other children, with the attributes left on the element.
                    node.AppendChild(document.CreateCDataSection(encryptedInnerXml));
                }
            }

            return node;
        }

        // Takes for input the property in which the item of type 'typeType' is holded
        private string getEncryptionPasswordFromTypeInstance(PropertyInfo propertyInfo, Type typeType, Object objValue)
        {
            // Returns a nested object's password only when the holding property has a
            // SerializeEncryptedAttribute matching the format, and an empty string otherwise. Once
            // the property asks for encryption, the element type must name
            // EncryptionPasswordPropertyName in its SerializeClassToNodeAttribute, and that
            // property must yield a non-empty string. Each gap throws its own
            // InvalidOperationException, whereas the root path in ToNode simply writes plain XML
            // when no password is found.
            if (!UseEncryption)
            {
                return String.Empty;
            }
            // The attribute is read from the property that holds the object, not from the object's
            // class.
            Object[] serializationAttribute1 = propertyInfo.GetCustomAttributes(typeof(SerializeEncryptedAttribute), inherit: false);
            SerializeEncryptedAttribute encryptedAttribute = null;
            if (serializationAttribute1.Length > 0)
            {
                encryptedAttribute = (SerializeEncryptedAttribute)serializationAttribute1[0];
                if ((encryptedAttribute.Format & Format) == Format)
                {
                    var serializationAttribute2 = typeType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), inherit: false);
                    SerializeClassToNodeAttribute serAttributeType = null;
                    if (serializationAttribute2.Length > 0)
                    {
                        serAttributeType = (SerializeClassToNodeAttribute)serializationAttribute2[0];
                        if (!string.IsNullOrEmpty(serAttributeType.EncryptionPasswordPropertyName))
                        {
                            // Find the password property
                            var serializationProperties = typeType.GetProperties();
                            foreach (var serializationProperty in serializationProperties)
                            {
                                if (serializationProperty.Name.Equals(serAttributeType.EncryptionPasswordPropertyName))
                                {
                                    var val = serializationProperty.GetValue(objValue);
                                    if (val != null)
                                    {
                                        // An empty string counts like null and falls through to
                                        // the throw below.
                                        string password = val.ToString();
                                        if (!string.IsNullOrEmpty(password))
                                        {
                                            return password;
                                        }
                                    }
                                    throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerReferenceToEncryptKeyNotSet, serAttributeType.EncryptionPasswordPropertyName));
                                }
                            }
                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerReferenceToEncryptKeyNotFound, serAttributeType.EncryptionPasswordPropertyName, typeType.Name));
                        }
                        throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingClassAttributeEncryptionPasswordProperty, typeType.Name));
                    }
                    throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingClassAttributeOnEncryptedObject, typeType.Name));
                }
            }
            // no password required for the child element
            return String.Empty;
        }

        /// <summary>
        /// Reads the property named by encryptedValuePropertyName from obj's runtime type and
        /// returns its string form. SetEncryptedValueToObject writes the same property while
        /// reading, so ciphertext kept there round-trips unchanged.
        /// </summary>
        private string GetEncryptedValueFromObject(string encryptedValuePropertyName, object obj)
        {
            var typeType = obj.GetType();
            // An unnamed property is a configuration error and throws before any lookup.
            if (string.IsNullOrEmpty(encryptedValuePropertyName))
            {
                throw new InvalidOperationException(Strings.ReflectionSerializerMissingEncryptedValuePropertyName);
            }
            var encryptedValueProperty = typeType.GetProperty(encryptedValuePropertyName);
            if (encryptedValueProperty == null)
            {
                throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerEncryptedValuePropertyNotFound, encryptedValuePropertyName, typeType.Name));
            }
            return encryptedValueProperty.GetValue(obj).ToString();
        }

        /// <summary>
        /// NoInlining has the same purpose as on ToNode, since the recursion finds ToObject by the
        /// current method's name. Nested calls pass document, node, the same password,
        /// dettachNamespaces false, and an isStateEncrypted taken from the parent's
        /// setValueByDeCrypting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private T ToObject(XmlDocument document, XmlNode node, string encryptionPassword = null, bool dettachNamespaces = false, bool isStateEncrypted = false)
        {
            // A new T is created even when node is null or T has no SerializeClassToNodeAttribute;
            // in those cases it is returned holding only its constructor values.
            T obj = new T();
            if (node != null)
            {
                var classAttributes = typeof(T).GetCustomAttributes(typeof(SerializeClassToNodeAttribute), inherit: false);
                if (classAttributes.Length > 0)
                {
                    //No need to throw an exception as soon as Attributes list doesn't contain mandatory SerializeClassToNodeAttribute
                    if (dettachNamespaces == true)
                    {
                        // Override encryption if the object has the correct attribute
                        var encryptedClassAttributes = typeof(T).GetCustomAttributes(typeof(SerializeEncryptedAttribute), inherit: false);
                        if (encryptedClassAttributes.Length > 0)
                        {
                            var encryptedClassAttribute = (SerializeEncryptedAttribute)encryptedClassAttributes[0];
                            // At the root, encrypted state needs both the matching class attribute
                            // and UseEncryption; nested objects get the flag from their parent's
                            // property instead.
                            isStateEncrypted = (encryptedClassAttribute.Format & Format) == Format && UseEncryption == true;
                        }
                    }

                    var propertyInfos = typeof(T).GetProperties();
                    foreach (PropertyInfo propertyInfo in propertyInfos)
                    {
                        // If the object is configured to use encryption, force whole encryption of all fields
                        bool setValueByDeCrypting = false;
                        // setValueByDeCrypting matters only for nested complex objects: it is
                        // passed on as their isStateEncrypted, telling the nested ToObject that
                        // its element holds one encrypted CDATA section.
                        if (UseEncryption == true)
                        {
                            var encryptedPropertiesAttributes = propertyInfo.GetCustomAttributes(typeof(SerializeEncryptedAttribute), inherit: false);
                            if (encryptedPropertiesAttributes.Length > 0)
                            {
                                var encryptedPropertiesAttribute = (SerializeEncryptedAttribute)encryptedPropertiesAttributes[0];
                                if ((encryptedPropertiesAttribute.Format & Format) == Format)
                                {
                                    setValueByDeCrypting = true;
                                }
                            }
                        }



                        // attributes are automaticly decrypted since this is a string embedded in the XML file
                        var propertiesAttributes = propertyInfo.GetCustomAttributes(typeof(SerializeToAttributeAttribute), inherit: false);
                        if (propertiesAttributes.Length > 0)
                        {
                            var propertiesAttribute = (SerializeToAttributeAttribute)propertiesAttributes[0];
                            if ((propertiesAttribute.Format & Format) == Format)
                            {
                                var name = string.IsNullOrEmpty(propertiesAttribute.Name) ? propertyInfo.Name : propertiesAttribute.Name;
                                // A missing XML attribute leaves the property at its constructor
                                // value. XML attributes are never inside the encrypted CDATA, so
                                // they are read from node directly in every state.
                                var attribute = node.Attributes[name];
                                if (attribute != null)
                                {
                                    var valueString = attribute.Value;
                                    SetPropertyFromString(obj, propertyInfo, valueString);
                                }
                            }
                        }

                        propertiesAttributes = propertyInfo.GetCustomAttributes(typeof(SerializeToCDataAttribute), inherit: false);
                        if (propertiesAttributes.Length > 0)
                        {
                            var propertiesAttribute = (SerializeToCDataAttribute)propertiesAttributes[0];
                            if ((propertiesAttribute.Format & Format) == Format)
                            {
                                string cDatasNodeName = string.IsNullOrEmpty(propertiesAttribute.Name) ? propertyInfo.Name : propertiesAttribute.Name;
                                var parentDataNode = node;
                                bool bypassEncryptionInCDatas = true;
                                // In encrypted state the node must hold exactly one CDATA child.
                                // With a password it is decrypted into a shallow clone, which
                                // keeps the element name and attributes but no children, and the
                                // property is read from that clone. The same ciphertext is
                                // decrypted again for each mapped property.
                                if (isStateEncrypted)
                                {
                                    // un-crypt the XML prior anyting to do !
                                    XmlNodeList datanodes = node.ChildNodes;
                                    if (datanodes.Count != 1)
                                    {
                                        throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingEncryptedSingleCDataSectionOnEncryptedState, node.Name, cDatasNodeName));
                                    }
                                    var datanode = datanodes[0];
                                    if (datanode.NodeType != XmlNodeType.CDATA)
                                    {
                                        throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerBadEncryptedContent, node.Name));
                                    }
                                    if (!string.IsNullOrEmpty(encryptionPassword))
                                    {
                                        parentDataNode = node.CloneNode(deep: false);
                                        parentDataNode.InnerXml = StringCrypt.Decrypt(datanode.Value, encryptionPassword);
                                    }
                                    else
                                    {
                                        // Without a password the ciphertext is stored on the
                                        // object through its encrypted value property, and this
                                        // property is left unread.
                                        bypassEncryptionInCDatas = false;
                                        this.SetEncryptedValueToObject(obj, datanode.Value);
                                    }
                                }
                                if (bypassEncryptionInCDatas)
                                {
                                    // Exactly one element with the property's name must exist, so
                                    // a CDATA property is never optional: zero or several matches
                                    // throw.
                                    XmlNodeList datanodes = parentDataNode.SelectNodes(cDatasNodeName);
                                    if (datanodes.Count != 1)
                                    {
                                        throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingCDataSectionOnEncryptedState, parentDataNode.Name, cDatasNodeName));
                                    }
                                    // Zero children means an empty value was written, and the
                                    // property keeps its constructor value; a single child must be
                                    // a CDATA section, and more than one throws.
                                    var datanode = datanodes[0];
                                    // a <NODENAME /> element appears empty if it contains another node which itslef contains a CDATA section
                                    if (datanode.ChildNodes.Count > 1)
                                    {
                                        throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingCDataSubSection, cDatasNodeName));
                                    }
                                    else if (datanode.ChildNodes.Count > 0)
                                    {
                                        datanode = datanode.ChildNodes[0];
                                        if (datanode.NodeType != XmlNodeType.CDATA)
                                        {
                                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingEncryptedSingleCDataSectionInSubNodeOnEncryptedState, cDatasNodeName));
                                        }
                                        if (propertyInfo.PropertyType == typeof(byte[]))
                                        {
                                            // Byte arrays are plain base64, mirroring the special
                                            // case in ToNode.
                                            propertyInfo.SetValue(obj, Convert.FromBase64String(datanode.Value), null);
                                        }
                                        else
                                        {
                                            object cDatasObject = null;
                                            // An empty decoded buffer leaves the property
                                            // unchanged. Otherwise BinaryFormatter runs with
                                            // DeclaredTypeBinder, which refuses any type in the
                                            // stream that is not reachable from the declared
                                            // property type.
                                            byte[] buf = Convert.FromBase64String(datanode.Value);
                                            if (buf.Length > 0)
                                            {
                                                using (var stream = new MemoryStream(buf))
                                                {
                                                    BinaryFormatter formatter = new BinaryFormatter();
                                                    formatter.Binder = new DeclaredTypeBinder(propertyInfo.PropertyType);
                                                    cDatasObject = formatter.Deserialize(stream);
                                                }
                                            }
                                            if (cDatasObject != null)
                                            {
                                                propertyInfo.SetValue(obj, cDatasObject, null);
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        // Get a specific objet property
                        var propertiesAttributes2 = propertyInfo.GetCustomAttributes(typeof(SerializeToNodeAttribute), inherit: false);
                        if (propertiesAttributes2.Length > 0)
                        {
                            var propertiesAttribute = (SerializeToNodeAttribute)propertiesAttributes2[0];
                            var nodeName = string.IsNullOrEmpty(propertiesAttribute.Name) ? propertyInfo.Name : propertiesAttribute.Name;
                            if ((propertiesAttribute.Format & Format) == Format)
                            {
                                var type = propertyInfo.PropertyType;
                                // ReferenceOnly reads back a stub: a new instance of the declared
                                // type with only its key set. Activator creates it, so the type
                                // needs a public parameterless constructor. Zero or several
                                // matching elements leave the property unset without error.
                                if (propertiesAttribute.ReferenceOnly == true)
                                {
                                    // Extract the desired minimal properties instead

                                    // Typically this is a link !
                                    var nodes = node.SelectNodes(nodeName);
                                    if (nodes.Count == 1)
                                    {
                                        var nod = nodes[0];

                                        var referentialPropertyAttributes = type.GetCustomAttributes(typeof(ReferentialPropertyAttribute), inherit: false);
                                        // The type must carry exactly one
                                        // ReferentialPropertyAttribute, and both the XML attribute
                                        // and the object property it names must exist.
                                        if (referentialPropertyAttributes.Length != 1)
                                        {
                                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerLinkTypeBadReferentialPropertyDefinition, type.Name));
                                        }
                                        var referential = (ReferentialPropertyAttribute)referentialPropertyAttributes[0];

                                        // Test if the attribute is present
                                        if (nod.Attributes.GetNamedItem(referential.Name) == null)
                                        {
                                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerLinkPropertyNotFoundOnXmlElement, nod.Name, referential.Name));
                                        }

                                        var referentialPropertyInfo = type.GetProperty(referential.Name);
                                        if (referentialPropertyInfo == null)
                                        {
                                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerLinkTypeReferencedPropertyNotFoundOnObject, type.Name, referential.Name));
                                        }
                                        // We do not know to which Type the reference is linking.
                                        // It might be a Person, a Group, a Division, an Discipline, ata a MediaResource !!
                                        var val = Activator.CreateInstance(type);
                                        // The key is parsed by SetPropertyFromString, so its type
                                        // must be one that switch handles, such as Int64 or Guid.
                                        SetPropertyFromString(val, referentialPropertyInfo, nod.Attributes[referential.Name].Value);
                                        propertyInfo.SetValue(obj, val, null);
                                    }
                                }
                                else
                                {
                                    // SimpleStringOnly reading handles encrypted state as the
                                    // CDATA case does, then requires exactly one element with the
                                    // property's name.
                                    if (propertiesAttribute.SimpleStringOnly == true)
                                    {
                                        var node2 = node.ChildNodes;
                                        var parentDataNode2 = node;
                                        bool bypassEncryptionInCDatas2 = true;
                                        if (isStateEncrypted)
                                        {
                                            // un-crypt the XML prior anyting to do !
                                            if (node2.Count != 1)
                                            {
                                                throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingEncryptedSingleElementOnEncryptedState, node.Name, nodeName));
                                            }
                                            var datanode = node2[0];
                                            if (datanode.NodeType != XmlNodeType.CDATA)
                                            {
                                                throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerBadEncryptedContent, node.Name));
                                            }
                                            if (!string.IsNullOrEmpty(encryptionPassword))
                                            {
                                                parentDataNode2 = node.CloneNode(deep: false);
                                                parentDataNode2.InnerXml = StringCrypt.Decrypt(datanode.Value, encryptionPassword);
                                            }
                                            else
                                            {
                                                // The object was encrypted via a server proxy due to lack of the security key by the client. In this 
                                                // context, the only available solution is to ask the server for decryption by sending it
                                                // the garbage object.
                                                bypassEncryptionInCDatas2 = false;
                                                this.SetEncryptedValueToObject(obj, datanode.Value);
                                            }
                                        }
                                        if (bypassEncryptionInCDatas2)
                                        {
                                            node2 = parentDataNode2.SelectNodes(nodeName);
                                            if (node2.Count != 1)
                                            {
                                                throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingSingleCDataSectionInSubNodeOnEncryptedState, nodeName));
                                            }
                                            // ToNode writes these values as element text, so the
                                            // usual path is the last else. A first child that is a
                                            // CDATA section is tried as a base64 BinaryFormatter
                                            // stream holding a string, with StringOnlyBinder
                                            // refusing any other type. Any exception from
                                            // decoding, binding or the cast falls back to the
                                            // element's text.
                                            if (node2[0].FirstChild != null && node2[0].FirstChild.NodeType == XmlNodeType.CDATA)
                                            {
                                                // Data are encripted because this is complex data (Memo)
                                                try
                                                {
                                                    byte[] buf = Convert.FromBase64String(node2[0].InnerText);
                                                    // An empty decoded buffer sets nothing and leaves
                                                    // the constructor value.
                                                    if (buf.Length > 0)
                                                    {
                                                        using (var stream = new MemoryStream(buf))
                                                        {
                                                            BinaryFormatter formatter = new BinaryFormatter();
                                                            formatter.Binder = new StringOnlyBinder();
                                                            SetPropertyFromString(obj, propertyInfo, (string)formatter.Deserialize(stream));
                                                        }
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    // Data are not encripted because this is simple data
                                                    SetPropertyFromString(obj, propertyInfo, node2[0].InnerText);
                                                }
                                            }
                                            else
                                            {
                                                // Data are not encripted because this is simple data
                                                SetPropertyFromString(obj, propertyInfo, node2[0].InnerText);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // do not cast as a complete serializeable class
                                        Type basicType;
                                        // The element type is chosen as in ToNode: the first type
                                        // argument of a generic property, otherwise the property
                                        // type itself.
                                        if (type.IsGenericType)
                                        {
                                            basicType = type.GenericTypeArguments[0];
                                        }
                                        else
                                        {
                                            basicType = type;
                                        }
                                        var classNodeAttributes = basicType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), inherit: false);

                                        if (classNodeAttributes.Length > 0)
                                        {
                                            // The property is indeed seriablisable and the type of it have to be instancied via a different
                                            // object
                                            SerializeClassToNodeAttribute serializeClassToNodeAttribute = (SerializeClassToNodeAttribute)classNodeAttributes[0];
                                            Type serializerType = typeof(ReflectionSerializer<>).MakeGenericType(basicType);
                                            // The nested serializer is built as in ToNode, so each
                                            // level applies its own type's attributes with this
                                            // serializer's format and encryption switch.
                                            object serializer = Activator.CreateInstance(serializerType, Format, UseEncryption);
                                            if (type.IsGenericType)
                                            {
                                                // The list comes from the freshly constructed obj,
                                                // so T's constructor must create it; items are added
                                                // after whatever it already contains.
                                                var obj2 = propertyInfo.GetValue(obj);
                                                if (!(obj2 is IList))
                                                {
                                                    throw new InvalidOperationException(Strings.ReflectionSerializerMissingListAsASingleGeneric);
                                                }
                                                var objList = (IList)obj2;
                                                if (objList == null)
                                                {
                                                    // Will become a nasty problem if a variable is not initialized as a list in project classes
                                                    throw new ArgumentNullException(string.Format(Strings.ReflectionSerializerVariableIsntSetAsAList, propertyInfo.Name, type.Name));
                                                }
                                                var parentDataNode3 = node;
                                                bool bypassEncryptionInCDatas3 = true;
                                                // Encrypted state is handled as for CDATA
                                                // properties: one child is required, and it is
                                                // decrypted into a shallow clone when there is a
                                                // password. Without one it is kept as ciphertext on
                                                // the object, and the list stays as the constructor
                                                // left it.
                                                if (isStateEncrypted)
                                                {
                                                    // un-crypt the XML prior anyting to do !
                                                    if (node.ChildNodes.Count != 1)
                                                    {
                                                        throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingSingleElementOnEncryptedState, node.Name, nodeName));
                                                    }
                                                    var datanode = node.ChildNodes[0];
                                                    if (!string.IsNullOrEmpty(encryptionPassword))
                                                    {
                                                        parentDataNode3 = node.CloneNode(deep: false);
                                                        parentDataNode3.InnerXml = StringCrypt.Decrypt(datanode.Value, encryptionPassword);
                                                    }
                                                    else
                                                    {
                                                        // The object was encrypted via a server proxy due to lack of the security key by the client. In this 
                                                        // context, the only available solution is to ask the server for decryption by sending it
                                                        // the garbage object.
                                                        bypassEncryptionInCDatas3 = false;
                                                        this.SetEncryptedValueToObject(obj, datanode.Value);
                                                    }
                                                }
                                                if (bypassEncryptionInCDatas3)
                                                {
                                                    var parentNodes = parentDataNode3.SelectNodes(nodeName);
                                                    // The list element is optional, and none means no
                                                    // items. If present it must be unique, and its
                                                    // children are selected by the element type's class
                                                    // attribute Name or type name, the same names ToNode
                                                    // gives list items.
                                                    if (parentNodes.Count != 0)
                                                    {
                                                        // Take care : Here, we don't want to know if this item is optional
                                                        // or not. Just do not return a sole node because we are not dealing with a simple node.

                                                        if (parentNodes.Count != 1)
                                                        {
                                                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingSingleGenericNodes, node.Name, nodeName));
                                                        }
                                                        parentNodes = parentNodes[0].SelectNodes((string.IsNullOrEmpty(serializeClassToNodeAttribute.Name) ? basicType.Name : serializeClassToNodeAttribute.Name));
                                                        if (parentNodes.Count > 0)
                                                        {
                                                            foreach (var x in parentNodes)
                                                            {
                                                                // Each item is read by the nested serializer's
                                                                // ToObject with this call's password,
                                                                // dettachNamespaces false, and isStateEncrypted from
                                                                // setValueByDeCrypting. An item is thus treated as
                                                                // encrypted exactly when the list property carries a
                                                                // matching SerializeEncryptedAttribute and
                                                                // UseEncryption is on.
                                                                MethodInfo methodInfo = serializerType.GetMethod(MethodInfo.GetCurrentMethod().Name, BindingFlags.Instance /* Instance */ | BindingFlags.NonPublic /* not public */);
                                                                var obj3 = methodInfo.Invoke(serializer, new object[] { document, x, encryptionPassword, false, setValueByDeCrypting });
                                                                // With BackReferencePropertyName set, the item's
                                                                // property of that name is pointed at the parent
                                                                // before the item is added.
                                                                if (!string.IsNullOrEmpty(propertiesAttribute.BackReferencePropertyName))
                                                                {
                                                                    addBackReferenceToObject(obj, obj3, propertiesAttribute.BackReferencePropertyName);
                                                                }
                                                                // IList.Add takes the item as object; it is an
                                                                // instance of the element type built by the nested
                                                                // serializer.
                                                                objList.Add(obj3);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                var parentDataNode3 = node;
                                                bool bypassEncryptionInCDatas3 = true;
                                                if (isStateEncrypted)
                                                {
                                                    // un-crypt the XML prior anyting to do !
                                                    if (node.ChildNodes.Count != 1)
                                                    {
                                                        throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingSingleElementOnEncryptedState, node.Name, nodeName));
                                                    }
                                                    var datanode = node.ChildNodes[0];
                                                    if (!string.IsNullOrEmpty(encryptionPassword))
                                                    {
                                                        parentDataNode3 = node.CloneNode(deep: false);
                                                        parentDataNode3.InnerXml = StringCrypt.Decrypt(datanode.Value, encryptionPassword);
                                                    }
                                                    else
                                                    {
                                                        // The object was encrypted via a server proxy due to lack of the security key by the client. In this 
                                                        // context, the only available solution is to ask the server for decryption by sending it
                                                        // the garbage object.
                                                        bypassEncryptionInCDatas3 = false;
                                                        this.SetEncryptedValueToObject(obj, datanode.Value);
                                                    }
                                                }
                                                if (bypassEncryptionInCDatas3)
                                                {
                                                    var nodes = parentDataNode3.SelectNodes(nodeName);
                                                    // A missing element is accepted only when Optional
                                                    // is true; otherwise, and whenever elements exist,
                                                    // exactly one is required. So Optional false with no
                                                    // element throws, and Optional true with two
                                                    // elements throws too.
                                                    if (propertiesAttribute.Optional == false || nodes.Count > 0)
                                                    {
                                                        if (nodes.Count != 1)
                                                        {
                                                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingSingleProperty, node.Name, nodeName));
                                                        }
                                                        var nod = nodes[0];
                                                        MethodInfo methodInfo = serializerType.GetMethod(MethodInfo.GetCurrentMethod().Name, BindingFlags.Instance /* Instance */ | BindingFlags.NonPublic /* not public */);
                                                        // The nested result replaces whatever the
                                                        // constructor put in the property.
                                                        var obj2 = methodInfo.Invoke(serializer, new object[] { document, nod, encryptionPassword, false, setValueByDeCrypting });
                                                        if (!string.IsNullOrEmpty(propertiesAttribute.BackReferencePropertyName))
                                                        {
                                                            addBackReferenceToObject(obj, obj2, propertiesAttribute.BackReferencePropertyName);
                                                        }
                                                        propertyInfo.SetValue(obj, obj2, null);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingObjectProperty, propertyInfo.Name, basicType.Name));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// A quick way to support acceptable types for custom properties for which their values are assigned as strings in the xml document.
        /// </summary>
        private void SetPropertyFromString(object obj, PropertyInfo propertyInfo, string val)
        {
            // Dispatch uses the short type name lowercased, so namespaces are ignored and two
            // types sharing a short name share a case. A generic type is accepted only as
            // Nullable<>, and then the underlying type's name is used.
            string propType = propertyInfo.PropertyType.Name;
            bool isNullable = false;
            if (propertyInfo.PropertyType.IsGenericType)
            {
                if (propertyInfo.PropertyType.GetGenericTypeDefinition() != typeof(Nullable<>))
                {
                    throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerGenericNonNullableType, propertyInfo.Name));
                }
                propType = propertyInfo.PropertyType.GenericTypeArguments[0].Name;
                isNullable = true;
            }
            // a null value is written as an empty string
            if (isNullable && string.IsNullOrEmpty(val))
            {
                // A Nullable property given an empty string is set to null before any parsing,
                // matching the empty string ToNode writes for null; an int? written as null thus
                // comes back null.
                propertyInfo.SetValue(obj, null, null);
                return;
            }

            switch (propType.ToLowerInvariant())
            {
                case "boolean":
                    // Boolean.Parse accepts True or False in any letter case, covering what
                    // ToString writes; other text, such as 1, throws FormatException.
                    propertyInfo.SetValue(obj, Boolean.Parse(val), null);
                    return;
                case "datetime":
                    DateTime newDateValue;
                    // TryParse uses the current culture, which Deserialize has set to invariant; a
                    // failure throws for DateTime and sets null for DateTime?.
                    if (DateTime.TryParse(val, out newDateValue))
                    {
                        propertyInfo.SetValue(obj, newDateValue, null);
                    }
                    else
                    {
                        if (isNullable == false)
                        {
                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerDecimalParsingError, val, propType, propertyInfo.Name));
                        }
                        // Let the object hydrate with "null" for the current property instead
                        propertyInfo.SetValue(obj, null, null);
                    }
                    return;
                case "guid":
                    // new Guid throws FormatException for text that is not a Guid, whether the
                    // property is nullable or not.
                    propertyInfo.SetValue(obj, new Guid(val), null);
                    return;
                case "int32":
                    int newIntValue;
                    // For example 9999999999 exceeds Int32.MaxValue, 2147483647, so TryParse
                    // fails: an int property throws and an int? property becomes null.
                    if (Int32.TryParse(val, out newIntValue))
                    {
                        propertyInfo.SetValue(obj, newIntValue, null);
                    }
                    else
                    {
                        if (isNullable == false)
                        {
                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerDecimalParsingError, val, propType, propertyInfo.Name));
                        }
                        // Let the object hydrate with "null" for the current property instead
                        propertyInfo.SetValue(obj, null, null);
                    }
                    return;
                case "int64":
                    // Int64.Parse throws on bad or out-of-range text even for long?, unlike the
                    // TryParse cases.
                    propertyInfo.SetValue(obj, Int64.Parse(val), null);
                    return;
                case "decimal":
                    decimal newDecimalValue;
                    // Same TryParse pattern as Int32: failure throws for decimal and sets null for
                    // decimal?.
                    if (decimal.TryParse(val, out newDecimalValue))
                    {
                        propertyInfo.SetValue(obj, newDecimalValue, null);
                    }
                    else
                    {
                        if (isNullable == false)
                        {
                            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerDecimalParsingError, val, propType, propertyInfo.Name));
                        }
                        // Let the object hydrate with "null" for the current property instead
                        propertyInfo.SetValue(obj, null, null);
                    }
                    return;
                case "string":
                    // Strings are assigned as they stand, so an empty attribute yields an empty
                    // string, not null.
                    propertyInfo.SetValue(obj, val, null);
                    return;
                case "person":
                    // A Person is rebuilt from the stored text through Person.FromString.
                    var p3 = new Person();
                    p3.FromString(val);
                    propertyInfo.SetValue(obj, p3, null);
                    return;
                case "category":
                    propertyInfo.SetValue(obj, val, null);
                    return;
                case "testtasktype":
                    // The enum cases use Enum.Parse, which by default is case-sensitive and
                    // accepts a member name or a number; ToNode writes names.
                    var tasktype = (TestTaskType)Enum.Parse(typeof(TestTaskType), val);
                    propertyInfo.SetValue(obj, tasktype, null);
                    return;
                case "testanswertype":
                    var testAnswerType = (TestAnswerType)Enum.Parse(typeof(TestAnswerType), val);
                    propertyInfo.SetValue(obj, testAnswerType, null);
                    return;
                case "testtype":
                    var testType = (TestType)Enum.Parse(typeof(TestType), val);
                    propertyInfo.SetValue(obj, testType, null);
                    return;
                case "masktype":
                    var masktype = (MaskType)Enum.Parse(typeof(MaskType), val);
                    propertyInfo.SetValue(obj, masktype, null);
                    return;
                case "gadgettype":
                    // GadgetType members count up from Unknown = 0, so both iOS and 6 parse to
                    // GadgetType.iOS. A number that names no member, such as 42, is accepted as an
                    // unnamed value.
                    var gadgettype = (GadgetType)Enum.Parse(typeof(GadgetType), val);
                    propertyInfo.SetValue(obj, gadgettype, null);
                    return;
                case "resourcetype":
                    var resourceType = (ResourceType)Enum.Parse(typeof(ResourceType), val);
                    propertyInfo.SetValue(obj, resourceType, null);
                    return;
                case "testsetdeliverystate":
                    var testsetState = (TestSetDeliveryState)Enum.Parse(typeof(TestSetDeliveryState), val);
                    propertyInfo.SetValue(obj, testsetState, null);
                    return;
                case "mediaresourcetype":
                    var mediaResourceType = (MediaResourceType)Enum.Parse(typeof(MediaResourceType), val);
                    propertyInfo.SetValue(obj, mediaResourceType, null);
                    return;
                case "mediaresourceformat":
                    // For MediaResourceFormat, Png and 2 give the same value.
                    var mediaResourceFormat = (MediaResourceFormat)Enum.Parse(typeof(MediaResourceFormat), val);
                    propertyInfo.SetValue(obj, mediaResourceFormat, null);
                    return;
                case "timespan":
                    // TimeSpan.Parse accepts the form TimeSpan.ToString writes; 01:30:00, for
                    // example, is ninety minutes, and unparsable text throws.
                    var localTimeSpan = TimeSpan.Parse(val);
                    propertyInfo.SetValue(obj, localTimeSpan, null);
                    return;
                case "evaluationtype":
                    var evaluationType = (EvaluationType)Enum.Parse(typeof(EvaluationType), val);
                    propertyInfo.SetValue(obj, evaluationType, null);
                    return;
                case "testcampaigncontainertype":
                    var containerType = (TestCampaignContainerType)Enum.Parse(typeof(TestCampaignContainerType), val);
                    propertyInfo.SetValue(obj, containerType, null);
                    return;
                case "testusage":
                    var testCampaignUsage = (TestUsage)Enum.Parse(typeof(TestUsage), val);
                    propertyInfo.SetValue(obj, testCampaignUsage, null);
                    return;
                case "categorygrouptype":
                    var categoryType = (CategoryGroupType)Enum.Parse(typeof(CategoryGroupType), val);
                    propertyInfo.SetValue(obj, categoryType, null);
                    return;
                case "openanswerattachmenttypeenum":
                    var attachmentType = (OpenAnswerAttachmentTypeEnum)Enum.Parse(typeof(OpenAnswerAttachmentTypeEnum), val);
                    propertyInfo.SetValue(obj, attachmentType, null); 
                    return;
                case "testinterruptiontype":
                    var interruptionType = (TestInterruptionType)Enum.Parse(typeof(TestInterruptionType), val);
                    propertyInfo.SetValue(obj, interruptionType, null);
                    return;
                case "applicationtype":
                    var applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), val);
                    propertyInfo.SetValue(obj, applicationType, null);
                    return;
                case "mobileoperatingsystemtype":
                    var mobileOperatingSystemType = (MobileOperatingSystemType)Enum.Parse(typeof(MobileOperatingSystemType), val);
                    propertyInfo.SetValue(obj, mobileOperatingSystemType, null);
                    return;
                default:
                    // Any other type throws, so a new property type used in XML attributes, simple
                    // nodes or reference keys needs its own case here.
                    throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerSwitchCasesNotDefinedForType, propType));
            }
        }
        /// <summary>
        /// Stores the raw ciphertext of content that could not be decrypted in the property named
        /// by the runtime type's EncryptedValuePropertyName. SetValue passes a string, so that
        /// property must accept one. GetEncryptedValueFromObject reads the same property when the
        /// object is written again.
        /// </summary>
        private void SetEncryptedValueToObject(object obj, string source)
        {
            var typeType = obj.GetType();
            var serializationAttribute2 = typeType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), inherit: false);
            SerializeClassToNodeAttribute serAttributeType = null;
            if (serializationAttribute2.Length > 0)
            {
                serAttributeType = (SerializeClassToNodeAttribute)serializationAttribute2[0];
                if (string.IsNullOrEmpty(serAttributeType.EncryptedValuePropertyName))
                {
                    throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingEncrDecrPwd, typeType.Name));
                }
                // Find the encrypted value property
                var serializationProperties = typeType.GetProperties();
                // Linear search by exact name; the first match is set and the method returns, and
                // finding none throws below.
                foreach (var serializationProperty in serializationProperties)
                {
                    if (serializationProperty.Name.Equals(serAttributeType.EncryptedValuePropertyName))
                    {
                        serializationProperty.SetValue(obj, source);
                        return;
                    }
                }
                throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerEncrDecrPwdSrcNotFound, serAttributeType.EncryptedValuePropertyName, typeType.Name));
            }
            throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingClassAttributeOnEncryptedObject, typeof(SerializeClassToNodeAttribute).Name, typeType.Name));
        }

        /// <summary>
        /// The child's property named backRefPropName must exist and be declared with exactly the
        /// parent's runtime type, so a property typed as a base class of the parent fails the
        /// comparison and throws.
        /// </summary>
        private void addBackReferenceToObject(T g, object o, string backRefPropName)
        {
            var typeI = g.GetType();
            var typeP = o.GetType();
            var pInfo = typeP.GetProperty(backRefPropName);
            if (pInfo == null)
            {
                throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerMissingPropertyOnObject, backRefPropName, typeP.Name));
            }
            if (pInfo.PropertyType != typeI)
            {
                throw new InvalidOperationException(string.Format(Strings.ReflectionSerializerBadPropertyTypeAffection, backRefPropName, pInfo.PropertyType.Name, typeI.Name));
            }
            // Points the child's property at the parent, linking each item to the object that
            // contains it.
            pInfo.SetValue(o, g);
        }

        // Plain strings need no type binding; any other type in the stream is refused
        private sealed class StringOnlyBinder : SerializationBinder
        {
            /// <summary>
            /// Any call here means the stream names a type, which is refused with the type name as
            /// the message; ToObject catches this and falls back to the element text.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new SerializationException(typeName);
            }
        }

        // Binds only the declared property type and the types reachable through its serialized fields
        internal sealed class DeclaredTypeBinder : SerializationBinder
        {
            /// <summary>
            /// The types this binder admits, filled once by the constructor.
            /// </summary>
            private readonly HashSet<Type> _allowedTypes = new HashSet<Type>();

            public DeclaredTypeBinder(Type declaredType)
            {
                AddType(declaredType);
            }

            private void AddType(Type type)
            {
                // HashSet.Add returns false for a type already present, which ends the recursion
                // for self-referencing types such as a class with a field of its own type.
                if (type == null || !_allowedTypes.Add(type))
                {
                    return;
                }
                // An array or other type with an element type admits that element type, and a
                // generic type admits each type argument, so a declared List<X> also admits X.
                if (type.HasElementType)
                {
                    AddType(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    foreach (var argument in type.GetGenericArguments())
                    {
                        AddType(argument);
                    }
                }
                // Walks the type and each base type, taking fields declared at each level once
                // through DeclaredOnly, private ones included, and skipping NonSerialized fields.
                // Field types are added as declared, so a field of type object admits only Object,
                // not whatever type is stored in it.
                for (var current = type; current != null; current = current.BaseType)
                {
                    foreach (var field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsNotSerialized)
                        {
                            AddType(field.FieldType);
                        }
                    }
                }
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The assembly and type names from the stream are joined into an
                // assembly-qualified name. A name that does not resolve, or that resolves to a
                // type outside the set, throws SerializationException and stops deserialization.
                var type = Type.GetType(Assembly.CreateQualifiedName(assemblyName, typeName), false);
                if (type == null || !_allowedTypes.Contains(type))
                {
                    throw new SerializationException(typeName);
                }
                return type;
            }
        }
    }

}
