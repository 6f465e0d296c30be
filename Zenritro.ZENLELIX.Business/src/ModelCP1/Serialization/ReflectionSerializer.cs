/*
 * Converts objects to and from an XML string by reflection, guided by marker attributes on the
 * class and on its public properties. The class marker names the element. Each property marker
 * picks one output form: an XML attribute, a base64 CDATA element, a plain text element, a
 * reference element, or a nested object or list. Nested objects and list items are handled by a
 * ReflectionSerializer built for their own type, whose private SerializeObject or
 * DeserializeObject is invoked by reflection. Encrypted content becomes a single CDATA section.
 * That section holds either stored ciphertext or the inner XML passed through TestManager with a
 * password taken from a named property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Zenritro.ZENLELIX.Business.ModelCP1.Attributes;

namespace Zenritro.ZENLELIX.Business.ModelCP1.Serialization
{
    /// <summary>
    /// Serializes and deserializes objects of type T
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ReflectionSerializer<T> : ISerializer<T> where T : new()
    {
        /// <summary>
        /// The Format flags this serializer writes and reads. A member marker takes part only if
        /// its own Format contains every flag set here. The same value is passed unchanged to each
        /// nested serializer.
        /// </summary>
        private ReflectionSerializationFormat format;

        /// <summary>
        /// When false, no password is looked up for nested members, the final encryption step in
        /// SerializeObject is skipped, and no encrypted branch is taken when reading. Stored
        /// ciphertext for objects flagged IsAlreadyEncrypted is still written.
        /// </summary>
        private bool useEncryption;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionSerializer&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="useEncryption">if set to <c>true</c> [use encryption].</param>
        public ReflectionSerializer(ReflectionSerializationFormat format, bool useEncryption = true)
        {
            // Encryption is on unless the caller passes false. Both settings are assigned only
            // here, so they stay fixed for the life of the instance and are copied into every
            // nested serializer.
            this.Format = format;
            this.UseEncryption = useEncryption;
        }

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        private ReflectionSerializationFormat Format
        {
            get
            {
                return this.format;
            }

            set
            {
                this.format = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use encryption].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use encryption]; otherwise, <c>false</c>.
        /// </value>
        private bool UseEncryption
        {
            get
            {
                return this.useEncryption;
            }

            set
            {
                this.useEncryption = value;
            }
        }

        /// <summary>
        /// Deserializes the specified serialized object in its xml format to .net object
        /// </summary>
        /// <param name="source">The serialized source</param>
        /// <param name="password">Optional password for decrypting encrypted segment of xml</param>
        /// <returns>
        /// The .net object
        /// </returns>
        /// <exception cref="System.InvalidOperationException"></exception>
        public T Deserialize(string source, string password = null)
        {
            XmlDocument document = new XmlDocument();
            // Setting XmlResolver to null stops LoadXml from resolving DTDs or external entities
            // referenced by the input.
            document.XmlResolver = null;
            // LoadXml throws XmlException on malformed input before any reflection work starts.
            document.LoadXml(source);
            // An XML declaration or a comment placed before the root element also counts as a
            // child of the document, so input carrying one fails this check. Serialize emits
            // neither, so its own output passes.
            if (document.ChildNodes.Count != 1)
            {
                throw new InvalidOperationException("XML has more than one root node.");
            }

            XmlNode rootNode = document.ChildNodes[0];
            // isChildNode is true here, so a class-level SerializeEncryptedAttribute on T is
            // honoured for the outermost element. The password is used only where a section is
            // found to be encrypted.
            var result = this.DeserializeObject(document, rootNode, password, true);
            return result;
        }

        /// <summary>
        /// Serializes the specified .net object to its equivalnt string representation
        /// </summary>
        /// <param name="source">The .net serializable object</param>
        /// <returns>
        /// String representation of the input object
        /// </returns>
        public string Serialize(T source)
        {
            XmlDocument document = new XmlDocument();
            // Passing isChildNode true makes this outermost call check T for a class-level
            // SerializeEncryptedAttribute and, if present, read the password from T's own password
            // property. The caller cannot supply a password directly.
            document.AppendChild(this.SerializeObject(document, source, true));
            // This is the OuterXml of a document that holds only the root element, with no XML
            // declaration, which is the shape Deserialize accepts.
            return document.OuterXml;
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="obj">The object.</param>
        /// <param name="isChildNode">if set to <c>true</c> [is child node].</param>
        /// <param name="encryptionPassword">The encryption password.</param>
        /// <returns>
        /// Serialized node
        /// </returns>
        private XmlNode SerializeObject(XmlDocument document, T obj, bool isChildNode = false, string encryptionPassword = null, string propName = null)
        {
            // root stays null when obj is null or when T carries no SerializeClassToNodeAttribute.
            // In both cases no element is built for this object.
            XmlNode root = null;

            if (obj != null)
            {
                // Only the first SerializeClassToNodeAttribute is used. Because inherit is false,
                // markers on base classes are not consulted.
                var attrs = typeof(T).GetCustomAttributes(typeof(SerializeClassToNodeAttribute), false);
                if (attrs.Length > 0)
                {
                    var serializeClassToNodeAttribute = (SerializeClassToNodeAttribute)attrs[0];

                    // The element name is chosen in this order: a propName passed by the parent
                    // for a single nested object, then the marker's Name, then the class name. For
                    // example, a class Foo whose marker has an empty Name becomes <Owner> when
                    // written as property Owner, and <Foo> when written as a list item.
                    root = document.CreateNode(XmlNodeType.Element, !String.IsNullOrEmpty(propName) ? propName : (String.IsNullOrEmpty(serializeClassToNodeAttribute.Name) ? typeof(T).Name : serializeClassToNodeAttribute.Name), string.Empty);

                    // note for encryption we only encrypt on the ChildNodes NOT that actual XML Node itself
                    // this is becase we need to keep the entity NodeName and parent Node link (required for Deserializing in Collections <- i think)
                    bool alreadyEncrypted = false;
                    // isChildNode is true only for the outermost call from Serialize, because
                    // nested calls pass false. Nested objects therefore ignore the class-level
                    // encryption marker here and receive their password from the parent through
                    // GetCryptPassword instead.
                    if (isChildNode)
                    {
                        attrs = typeof(T).GetCustomAttributes(typeof(SerializeEncryptedAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeEncryptedAttribute = (SerializeEncryptedAttribute)attrs[0];
                            // This mask test applies the marker when every flag of this.Format is
                            // also set in the marker's Format. With marker flags A|B and
                            // serializer flag B, (A|B)&B equals B, so the marker applies. With
                            // serializer flag C the result is 0, which differs from C, so the
                            // marker is skipped.
                            if ((serializeEncryptedAttribute.Format & this.Format) == this.Format)
                            {
                                // Encryption markers are limited to PersistentObject descendants
                                // because the IsAlreadyEncrypted flag read next comes from that
                                // base class.
                                var persistentObject = obj as PersistentObject;
                                if (persistentObject == null)
                                {
                                    throw new InvalidCastException(string.Format("Class ({0}) decorated with {1} Attribute can only decend from PersistentBase.", typeof(T).Name, typeof(PersistentObject).Name));
                                }

                                // This flag is kept so that, after every property has been
                                // written, the children can be thrown away and replaced by the
                                // stored ciphertext.
                                alreadyEncrypted = persistentObject.IsAlreadyEncrypted;

                                // if it is encrypted already there is no point in setting the encryption password
                                if (!persistentObject.IsAlreadyEncrypted)
                                {
                                    // This is a linear search for the property named by
                                    // EncryptionPasswordPropertyName. If that property is absent
                                    // or its value is null, encryptionPassword keeps the value it
                                    // came in with (null from Serialize), and the final encryption
                                    // block then does nothing.
                                    var properties = typeof(T).GetProperties();
                                    foreach (var propertyInfo in properties)
                                    {
                                        if (propertyInfo.Name.Equals(serializeClassToNodeAttribute.EncryptionPasswordPropertyName))
                                        {
                                            var value = propertyInfo.GetValue(obj, null);
                                            if (value == null)
                                            {
                                                break;
                                            }

                                            encryptionPassword = value.ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Each public property is checked for all three markers in turn. A property
                    // carrying several markers therefore produces attribute, CDATA and node
                    // output, in that order.
                    var properties1 = typeof(T).GetProperties();
                    foreach (var propertyInfo in properties1)
                    {
                        attrs = propertyInfo.GetCustomAttributes(typeof(SerializeToAttributeAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeToAttributeAttribute = (SerializeToAttributeAttribute)attrs[0];
                            if ((serializeToAttributeAttribute.Format & this.Format) == this.Format)
                            {
                                var value = propertyInfo.GetValue(obj, null);

                                // The attribute is named by the marker's Name, or by the property
                                // name when Name is empty. Values are written with ToString, so
                                // reading them back depends on how SetPropertyValue parses that
                                // text.
                                var attribute = document.CreateAttribute(String.IsNullOrEmpty(serializeToAttributeAttribute.Name) ? propertyInfo.Name : serializeToAttributeAttribute.Name);
                                // Null is written as an empty attribute value. SetPropertyValue
                                // turns an empty string back into null only for Nullable
                                // properties, so a null string property comes back as an empty
                                // string.
                                attribute.Value = value != null ? value.ToString() : string.Empty;
                                root.Attributes.Append(attribute);
                            }
                        }

                        attrs = propertyInfo.GetCustomAttributes(typeof(SerializeToCDataAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeToCDataAttribute = (SerializeToCDataAttribute)attrs[0];
                            if ((serializeToCDataAttribute.Format & this.Format) == this.Format)
                            {
                                var name = String.IsNullOrEmpty(serializeToCDataAttribute.Name) ? propertyInfo.Name : serializeToCDataAttribute.Name;
                                var value = propertyInfo.GetValue(obj, null);
                                var encryptTheSegment = false;
                                // The IsAlreadyEncrypted flag is read through the declared
                                // property type, so that type must itself expose a public bool
                                // property of that name.
                                if (value is PersistentObject)
                                {
                                    // need to get the encrypted flag itself as well
                                    // it is possible (and perhpas likely) that the organisation object is encrypted (i.e to save onthe accesscode)
                                    // while the assessor object will be logically visible/readable
                                    encryptTheSegment = (bool)propertyInfo.PropertyType.GetProperty("IsAlreadyEncrypted").GetValue(value, null);
                                }

                                if (encryptTheSegment)
                                {
                                    // An object that already holds ciphertext is written as a
                                    // CDATA section placed directly under root. Its text comes
                                    // from the property named by EncryptedValuePropertyName on the
                                    // value's class marker.
                                    var node = document.CreateNode(XmlNodeType.CDATA, name, string.Empty);
                                    node.Value = this.GetValueAsString(((SerializeClassToNodeAttribute)propertyInfo.PropertyType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), false)[0]).EncryptedValuePropertyName, value);
                                    root.AppendChild(node);
                                }
                                else
                                {
                                    // Otherwise the value is wrapped as
                                    // <name><![CDATA[base64]]></name>. A null value leaves the
                                    // CDATA empty; on reading, a byte[] property then gets an
                                    // empty array and any other type keeps the value its
                                    // constructor set.
                                    XmlNode childNode = document.CreateNode(XmlNodeType.CDATA, name, string.Empty);
                                    if (value != null)
                                    {
                                        // Byte arrays are base64 encoded as they are, while every
                                        // other value goes through BinaryFormatter first.
                                        // DeserializeObject makes the same split based on whether
                                        // the declared property type is byte[].
                                        if (value is byte[])
                                        {
                                            childNode.Value = Convert.ToBase64String((byte[])value);
                                        }
                                        else
                                        {
                                            using (MemoryStream ms = new MemoryStream())
                                            {
                                                BinaryFormatter formatter = new BinaryFormatter();
                                                formatter.Serialize(ms, value);
                                                childNode.Value = Convert.ToBase64String(ms.GetBuffer());
                                            }
                                        }
                                    }

                                    XmlNode node = document.CreateNode(XmlNodeType.Element, name, string.Empty);
                                    node.AppendChild(childNode);
                                    root.AppendChild(node);
                                }
                            }
                        }

                        attrs = propertyInfo.GetCustomAttributes(typeof(SerializeToNodeAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeToNodeAttribute = (SerializeToNodeAttribute)attrs[0];
                            // The name is worked out before the format test because every branch
                            // below uses it for the element it writes.
                            var propName1 = String.IsNullOrEmpty(serializeToNodeAttribute.Name) ? propertyInfo.Name : serializeToNodeAttribute.Name;
                            if ((serializeToNodeAttribute.Format & this.Format) == this.Format)
                            {
                                // newRoot is created up front but is only added to root by the
                                // branches that use it. The reference branch adds it only once a
                                // key value has been found.
                                var newRoot = document.CreateNode(XmlNodeType.Element, propName1, string.Empty);

                                // In reference-only mode, the whole object is not written. Instead
                                // an element is written with one attribute holding the key
                                // property named by the type's ReferentialPropertyAttribute, e.g.
                                // <Owner Id="42"/> when that attribute names Id and the value's Id
                                // is 42.
                                if (serializeToNodeAttribute.ReferenceOnly)
                                {
                                    var value = propertyInfo.GetValue(obj, null);
                                    if (value != null)
                                    {
                                        var type = propertyInfo.PropertyType;
                                        // For a generic property type, the first type argument is
                                        // taken as the class that carries
                                        // ReferentialPropertyAttribute.
                                        if (type.IsGenericType)
                                        {
                                            type = type.GetGenericArguments()[0];
                                        }

                                        var propAttributes = type.GetCustomAttributes(typeof(ReferentialPropertyAttribute), false);
                                        // If the type has no ReferentialPropertyAttribute, or the
                                        // key property is missing or null, nothing is written for
                                        // this property and no error is raised.
                                        if (propAttributes.Length > 0)
                                        {
                                            var referentialPropertyAttribute = (ReferentialPropertyAttribute)propAttributes[0];
                                            foreach (var prop in type.GetProperties())
                                            {
                                                if (prop.Name.Equals(referentialPropertyAttribute.Name))
                                                {
                                                    var v = prop.GetValue(value, null);
                                                    if (v == null)
                                                    {
                                                        break;
                                                    }

                                                    var attribute = document.CreateAttribute(referentialPropertyAttribute.Name);
                                                    attribute.Value = v.ToString();
                                                    newRoot.Attributes.Append(attribute);
                                                    root.AppendChild(newRoot);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Type type = propertyInfo.PropertyType;
                                    // SimpleStringOnly writes the value's ToString as the element
                                    // text. A null value still produces an empty element, so the
                                    // reader's check for exactly one node of this name is still
                                    // met.
                                    if (serializeToNodeAttribute.SimpleStringOnly)
                                    {
                                        var value = propertyInfo.GetValue(obj, null);
                                        if (value != null)
                                        {
                                            newRoot.InnerText = value.ToString();
                                        }

                                        root.AppendChild(newRoot);
                                    }
                                    else
                                    {
                                        // For a generic property the first type argument is the
                                        // element type; for example, List<Item> gives Item. That
                                        // type must carry SerializeClassToNodeAttribute, otherwise
                                        // the else branch throws.
                                        var elementType = type;
                                        if (type.IsGenericType)
                                        {
                                            elementType = type.GetGenericArguments()[0];
                                        }

                                        var sAttrs = elementType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), false);
                                        if (sAttrs.Length > 0)
                                        {
                                            var classToNodeAttribute = (SerializeClassToNodeAttribute)sAttrs[0];

                                            // Nested members are written by a ReflectionSerializer
                                            // closed over the element type. It is created with the
                                            // same Format and UseEncryption, so marker filtering
                                            // and encryption behave the same at every depth.
                                            var reflectionSerializerType = typeof(ReflectionSerializer<>);
                                            var typedReflectionSerializerType = reflectionSerializerType.MakeGenericType(new[] { elementType });
                                            var reflectionSerializer = Activator.CreateInstance(typedReflectionSerializerType, this.Format, this.UseEncryption);
                                            XmlNode node = null;
                                            if (type.IsGenericType)
                                            {
                                                var value = propertyInfo.GetValue(obj, null);

                                                // A null list also fails this test, so a list
                                                // property that was never initialized throws here.
                                                if (!(value is IList))
                                                {
                                                    throw new InvalidOperationException("A generic property was decorated with the SerializeToNodeAttribute but its value does not inherit from IList as required");
                                                }

                                                var l = (IList)value;

                                                if (l == null)
                                                {
                                                    throw new ArgumentNullException(string.Format("Property {0} in class {1} is null, note they must be initialized before serializing.", propertyInfo.Name, type.Name));
                                                }

                                                // An empty list goes to the else branch, which
                                                // writes an empty element with the same name, so the
                                                // reader still finds exactly one wrapper.
                                                if (l.Count > 0)
                                                {
                                                    foreach (var item in l)
                                                    {
                                                        // Each item's IsAlreadyEncrypted flag is read by
                                                        // reflection, so the element type must expose a
                                                        // public bool property of that name. Items that
                                                        // already hold ciphertext need no password. The
                                                        // others get one from GetCryptPassword, which
                                                        // returns empty unless the list property itself is
                                                        // marked encrypted for this format.
                                                        var isItemPseudoUnserializable = (bool)elementType.GetProperty("IsAlreadyEncrypted").GetValue(item, null);
                                                        var password = isItemPseudoUnserializable ? string.Empty : this.GetCryptPassword(propertyInfo, elementType, item);

                                                        // This invokes the nested serializer's private
                                                        // SerializeObject, found by this method's own name,
                                                        // with isChildNode false and propName null, so each
                                                        // item element is named after the item class. The
                                                        // lookup by name only works while no other
                                                        // non-public instance method shares that name.
                                                        var result = typedReflectionSerializerType.GetMethod(MethodBase.GetCurrentMethod().Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reflectionSerializer, new object[] { document, item, false, password, null });
                                                        // The nested call does not swap in the ciphertext,
                                                        // because it ran with isChildNode false. The swap is
                                                        // done here instead: children are removed from the
                                                        // last to the first so indices stay valid, and then
                                                        // a single CDATA section is added.
                                                        if (isItemPseudoUnserializable)
                                                        {
                                                            var node1 = document.CreateNode(XmlNodeType.CDATA, ((XmlNode)result).Name, string.Empty);
                                                            node1.Value = this.GetValueAsString(classToNodeAttribute.EncryptedValuePropertyName, item);
                                                            for (var i = ((XmlNode)result).ChildNodes.Count - 1; i >= 0; i--)
                                                            {
                                                                ((XmlNode)result).RemoveChild(((XmlNode)result).ChildNodes[i]);
                                                            }

                                                            ((XmlNode)result).AppendChild(node1);
                                                        }

                                                        // Item elements are collected under newRoot, the
                                                        // wrapper element named after the property.
                                                        newRoot.AppendChild((XmlNode)result);
                                                    }

                                                    node = newRoot;
                                                }
                                                else
                                                {
                                                    node = document.CreateNode(XmlNodeType.Element, String.IsNullOrEmpty(serializeToNodeAttribute.Name) ? propertyInfo.Name : serializeToNodeAttribute.Name, string.Empty);
                                                }
                                            }
                                            else
                                            {
                                                // A null value writes nothing at all. The reader
                                                // expects exactly one element with this name, so the
                                                // property must be non-null for the output to be
                                                // read back.
                                                var value = propertyInfo.GetValue(obj, null);

                                                if (value != null)
                                                {
                                                    var isPseudoUnserializable = (bool)elementType.GetProperty("IsAlreadyEncrypted").GetValue(value, null);
                                                    var password = isPseudoUnserializable ? string.Empty : this.GetCryptPassword(propertyInfo, elementType, value);

                                                    // Unlike list items, a single nested object receives
                                                    // the property name as propName. Its element is
                                                    // therefore named after the property rather than the
                                                    // class, which matches the reader's
                                                    // SelectNodes(name) lookup.
                                                    var result = typedReflectionSerializerType.GetMethod(MethodBase.GetCurrentMethod().Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reflectionSerializer, new object[] { document, value, false, password, String.IsNullOrEmpty(serializeToNodeAttribute.Name) ? propertyInfo.Name : serializeToNodeAttribute.Name });

                                                    // This is the same ciphertext swap as for list
                                                    // items, applied to the single object's element.
                                                    if (isPseudoUnserializable)
                                                    {
                                                        var node1 = document.CreateNode(XmlNodeType.CDATA, ((XmlNode)result).Name, string.Empty);
                                                        node1.Value = this.GetValueAsString(classToNodeAttribute.EncryptedValuePropertyName, value);
                                                        for (var i = ((XmlNode)result).ChildNodes.Count - 1; i >= 0; i--)
                                                        {
                                                            ((XmlNode)result).RemoveChild(((XmlNode)result).ChildNodes[i]);
                                                        }

                                                        ((XmlNode)result).AppendChild(node1);
                                                    }

                                                    node = (XmlNode)result;
                                                }
                                            }

                                            // node is null only when the single nested value was
                                            // null, and in that case nothing is added.
                                            if (node != null)
                                            {
                                                root.AppendChild(node);
                                            }
                                        }
                                        else
                                        {
                                            throw new InvalidOperationException(String.Format("Property {0} decorated with the SerializeToNodeAttribute can only decend from classes that have a SerializeClassToNodeAttribute attaQchment, type '{1}' does not.", propertyInfo.Name, elementType.Name));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // For an outermost object flagged IsAlreadyEncrypted, the children built above
                    // are thrown away and the stored ciphertext from EncryptedValuePropertyName
                    // becomes the only child. Returning here skips the password encryption below,
                    // so the stored value is not encrypted a second time.
                    if (alreadyEncrypted)
                    {
                        var encryptedValue = this.GetValueAsString(serializeClassToNodeAttribute.EncryptedValuePropertyName, obj);
                        for (var i = root.ChildNodes.Count - 1; i >= 0; i--)
                        {
                            root.RemoveChild(root.ChildNodes[i]);
                        }

                        root.AppendChild(document.CreateCDataSection(encryptedValue));
                        return root;
                    }
                }
            }

            // we do the encryption of the child nodes in a block once all the adding is done
            // this is so we can encrypt multiple property pairs with the same password through sub sub sub objects as is required for the Organisation object
            if (!string.IsNullOrEmpty(encryptionPassword) && UseEncryption)
            {
                // Only the inner XML is encrypted, so root's own name and any attributes written
                // through SerializeToAttributeAttribute stay readable. DeserializeObject relies on
                // this when it reads attributes from the undecrypted node. The password comes from
                // T's own password property at the outermost level, or from the parent through
                // GetCryptPassword when nested.
                string encryptedContents = TestManager.WriteToCrypt<string>(root.InnerXml, encryptionPassword);
                // Children are removed from the last to the first, so each removal does not shift
                // the indices still to be visited.
                for (var i = root.ChildNodes.Count - 1; i >= 0; i--)
                {
                    root.RemoveChild(root.ChildNodes[i]);
                }

                root.AppendChild(document.CreateCDataSection(encryptedContents));
            }

            return root;
        }

        /// <summary>
        /// Gets the crypt password.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns>String encryption password</returns>
        /// <exception cref="System.InvalidOperationException">
        /// </exception>
        private string GetCryptPassword(PropertyInfo propertyInfo, Type type, object value)
        {
            // Returns an empty password, meaning no encryption, when encryption is off or when the
            // property has no SerializeEncryptedAttribute whose Format covers this.Format.
            if (!UseEncryption)
            {
                return string.Empty;
            }

            var atts = propertyInfo.GetCustomAttributes(typeof(SerializeEncryptedAttribute), false);
            if (atts.Length > 0)
            {
                var serializeEncryptedAttribute = (SerializeEncryptedAttribute)atts[0];
                // Once the property is marked encrypted for this format, every missing piece is
                // treated as an error rather than a silent fallback. The class marker, its
                // EncryptionPasswordPropertyName, the named property and a non-empty value are
                // each checked, and each failure throws its own exception.
                if ((serializeEncryptedAttribute.Format & this.Format) == this.Format)
                {
                    atts = type.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), false);
                    if (atts.Length > 0)
                    {
                        var serializeClassToNodeAttribute = (SerializeClassToNodeAttribute)atts[0];
                        if (!string.IsNullOrEmpty(serializeClassToNodeAttribute.EncryptionPasswordPropertyName))
                        {
                            var properties = type.GetProperties();
                            foreach (var pi in properties)
                            {
                                // A null or empty password value falls through to the throw below
                                // instead of continuing the search.
                                if (pi.Name.Equals(serializeClassToNodeAttribute.EncryptionPasswordPropertyName))
                                {
                                    var passwordProperty = pi.GetValue(value, null);
                                    if (passwordProperty != null)
                                    {
                                        var password = passwordProperty.ToString();
                                        if (!string.IsNullOrEmpty(password))
                                        {
                                            return password;
                                        }
                                    }

                                    throw new InvalidOperationException(string.Format("The property that is defined as the encypting password ({0}) did not have a value as expected.  Ensure the property is initialized before attempting to encrypt the contents.", serializeClassToNodeAttribute.EncryptionPasswordPropertyName));
                                }
                            }

                            // This is reached when no public property has the configured name.
                            throw new InvalidOperationException(string.Format("The property that is defined as the encypting password ({0}) was not found on type {1}.  Ensure the are spelled correct and applied to a public property.", serializeClassToNodeAttribute.EncryptionPasswordPropertyName, type.Name));
                        }

                        throw new InvalidOperationException(string.Format("An encrypted Class type {0} must have the EncryptionPasswordPropertyName property specified in its SerialiseClassToNodeAttribute.", type.Name));
                    }

                    throw new InvalidOperationException(string.Format("Encrypted Class type {0} must be decorated with SerialiseClassToNodeAttribute.", type.Name));
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the property named propName from value and returns its ToString; the serializer
        /// uses it to fetch stored ciphertext. Both value and that property's value must be
        /// non-null. A blank name or a missing property throws InvalidOperationException.
        /// </summary>
        private string GetValueAsString(string propName, object value)
        {
            var type = value.GetType();
            if (string.IsNullOrEmpty(propName))
            {
                throw new InvalidOperationException("Property Name needs to be passed.");
            }

            var encryptedXmlProperty = type.GetProperty(propName);
            if (encryptedXmlProperty == null)
            {
                throw new InvalidOperationException(string.Format("The encrypted property '{0}' not found on Type '{1}'", propName, type.Name));
            }

            return encryptedXmlProperty.GetValue(value, null).ToString();
        }

        /// <summary>
        /// Deserializes the object.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="node">The node.</param>
        /// <param name="decryptionPassword">The decryption password.</param>
        /// <param name="isChildNode">if set to <c>true</c> [is child node].</param>
        /// <param name="encryptionRequired">if set to <c>true</c> [encryption required].</param>
        /// <returns>
        /// Deserialized object
        /// </returns>
        /// <exception cref="System.InvalidOperationException">
        /// </exception>
        private T DeserializeObject(XmlDocument document, XmlNode node, string decryptionPassword = null, bool isChildNode = false, bool encryptionRequired = false)
        {
            // For a value type T the default value is used. For a reference type, default is null,
            // so a new instance comes from the parameterless constructor that the new() constraint
            // guarantees. List properties are later read from this new instance, so T's
            // constructor must create them.
            var result = (default(T) != null) ? (default(T)) : (Activator.CreateInstance<T>());

            // A null node returns the new instance without reading anything into it.
            if (node != null)
            {
                var attrs = typeof(T).GetCustomAttributes(typeof(SerializeClassToNodeAttribute), false);
                // A type without SerializeClassToNodeAttribute is also returned freshly
                // constructed, with no members read.
                if (attrs.Length > 0)
                {
                    // As in SerializeObject, the class-level encryption marker is checked only for
                    // the outermost element, and there it also requires UseEncryption. A nested
                    // call receives encryptionRequired from its parent's property marker instead.
                    if (isChildNode)
                    {
                        attrs = typeof(T).GetCustomAttributes(typeof(SerializeEncryptedAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeEncryptedAttribute = (SerializeEncryptedAttribute)attrs[0];
                            encryptionRequired = (serializeEncryptedAttribute.Format & this.Format) == this.Format && this.UseEncryption;
                        }
                    }

                    var properties = typeof(T).GetProperties();

                    foreach (var propertyInfo in properties)
                    {
                        // shouldBeDecrypted is not used for this property itself. It is forwarded
                        // as encryptionRequired to the nested serializer for object and list
                        // members, mirroring GetCryptPassword on the writing side.
                        bool shouldBeDecrypted = false;
                        if (this.UseEncryption)
                        {
                            attrs = propertyInfo.GetCustomAttributes(typeof(SerializeEncryptedAttribute), false);
                            if (attrs.Length > 0)
                            {
                                var serializeEncryptedAttribute = (SerializeEncryptedAttribute)attrs[0];
                                if ((serializeEncryptedAttribute.Format & this.Format) == this.Format)
                                {
                                    shouldBeDecrypted = true;
                                }
                            }
                        }

                        attrs = propertyInfo.GetCustomAttributes(typeof(SerializeToAttributeAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeToAttributeAttribute = (SerializeToAttributeAttribute)attrs[0];
                            if ((serializeToAttributeAttribute.Format & this.Format) == this.Format)
                            {
                                var name = String.IsNullOrEmpty(serializeToAttributeAttribute.Name) ? propertyInfo.Name : serializeToAttributeAttribute.Name;
                                // Attributes are read from the original node, not from a decrypted
                                // copy, because encryption covers only the inner XML. The
                                // attribute must be present, since its Value is read directly.
                                var value = node.Attributes[name].Value;
                                this.SetPropertyValue(result, propertyInfo, value);
                            }
                        }

                        attrs = propertyInfo.GetCustomAttributes(typeof(SerializeToCDataAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeToCDataAttribute = (SerializeToCDataAttribute)attrs[0];
                            if ((serializeToCDataAttribute.Format & this.Format) == this.Format)
                            {
                                var name = String.IsNullOrEmpty(serializeToCDataAttribute.Name) ? propertyInfo.Name : serializeToCDataAttribute.Name;

                                // rootNode starts as the element itself and is replaced by a
                                // decrypted copy if the content is encrypted. clearExisting
                                // records whether to go on reading the member from it.
                                XmlNode rootNode = node;
                                bool clearExisting = true;
                                if (encryptionRequired)
                                {
                                    // An encrypted element must contain exactly one CDATA child.
                                    // That is the shape written by the final encryption block or
                                    // by the already-encrypted swap in SerializeObject.
                                    XmlNodeList xmlNodes1 = node.ChildNodes;
                                    if (xmlNodes1.Count != 1)
                                    {
                                        throw new InvalidOperationException(string.Format("Node {0} is decorated with SerializeEncryptedAttribute but does not have exactly one child node.", node.Name, name));
                                    }

                                    XmlNode cNode = xmlNodes1[0];
                                    if (cNode.NodeType != XmlNodeType.CDATA)
                                    {
                                        throw new InvalidOperationException(string.Format("Node {0} is decorated with SerializeEncryptedAttribute but child node does not seem to be encrypted.", node.Name));
                                    }

                                    if (!string.IsNullOrEmpty(decryptionPassword))
                                    {
                                        // CloneNode(false) copies the element and its attributes
                                        // but not its children. Setting InnerXml then parses the
                                        // decrypted text into the copy, leaving the original
                                        // document unchanged. This decryption is repeated for
                                        // every member that reaches this point.
                                        rootNode = node.CloneNode(false);
                                        rootNode.InnerXml = TestManager.ReadFromCrypt<string>(cNode.Value, decryptionPassword);
                                    }
                                    else
                                    {
                                        // Without a password the ciphertext cannot be opened. It
                                        // is therefore stored in the class's
                                        // EncryptedValuePropertyName property through
                                        // SetPropertyValueFromString, and the member itself is
                                        // left unread. The write path for objects flagged
                                        // IsAlreadyEncrypted emits that same property's text as
                                        // its CDATA.
                                        clearExisting = false;
                                        this.SetPropertyValueFromString(result, cNode.Value);
                                    }
                                }

                                if (clearExisting)
                                {
                                    // A CDATA member must be exactly one element named name
                                    // containing exactly one CDATA child, matching the
                                    // <name><![CDATA[...]]></name> shape from SerializeObject.
                                    // Anything else throws.
                                    XmlNodeList xmlNodes = rootNode.SelectNodes(name);
                                    if (xmlNodes.Count != 1)
                                    {
                                        throw new InvalidOperationException(string.Format("Node {0} decorated with SerializeToCDataAttribute does not have exactly one child node having the name {1}.", rootNode.Name, name));
                                    }

                                    XmlNode childNode = xmlNodes[0];
                                    if (childNode.ChildNodes.Count != 1)
                                    {
                                        throw new InvalidOperationException(string.Format("Node {0} decorated with SerializeToCDataAttribute does not have child node.", name));
                                    }

                                    childNode = childNode.ChildNodes[0];
                                    if (childNode.NodeType != XmlNodeType.CDATA)
                                    {
                                        throw new InvalidOperationException(string.Format("Node {0} decorated with SerializeToCDataAttribute does not seem to be encrypted.", name));
                                    }

                                    // Decoding mirrors the writer: byte[] properties take the
                                    // base64 bytes directly, and all other types go through
                                    // BinaryFormatter.
                                    if (propertyInfo.PropertyType == typeof(byte[]))
                                    {
                                        propertyInfo.SetValue(result, Convert.FromBase64String(childNode.Value), null);
                                    }
                                    else
                                    {
                                        object value = null;
                                        var buffer = Convert.FromBase64String(childNode.Value);
                                        // Zero bytes, which is what a null value produces when
                                        // written, leave the property at whatever the constructor
                                        // set.
                                        if (buffer.Length > 0)
                                        {
                                            using (MemoryStream ms = new MemoryStream(buffer))
                                            {
                                                BinaryFormatter formatter = new BinaryFormatter();
                                                // The formatter's Binder is a DeclaredTypeBinder
                                                // built from the declared property type, so type
                                                // resolution during deserialization goes through it.
                                                formatter.Binder = new ModelCP2.Serialization.ReflectionSerializer<T>.DeclaredTypeBinder(propertyInfo.PropertyType);
                                                value = formatter.Deserialize(ms);
                                            }
                                        }

                                        if (value != null)
                                        {
                                            propertyInfo.SetValue(result, value, null);
                                        }
                                    }
                                }
                            }
                        }

                        attrs = propertyInfo.GetCustomAttributes(typeof(SerializeToNodeAttribute), false);
                        if (attrs.Length > 0)
                        {
                            var serializeToNodeAttribute = (SerializeToNodeAttribute)attrs[0];

                            var name = String.IsNullOrEmpty(serializeToNodeAttribute.Name) ? propertyInfo.Name : serializeToNodeAttribute.Name;
                            if ((serializeToNodeAttribute.Format & this.Format) == this.Format)
                            {
                                Type type = propertyInfo.PropertyType;
                                if (serializeToNodeAttribute.ReferenceOnly)
                                {
                                    // Reference-only members are optional. With zero, or more than
                                    // one, matching element the property keeps what the
                                    // constructor set, and no error is raised.
                                    XmlNodeList xmlNodes = node.SelectNodes(name);
                                    if (xmlNodes.Count == 1)
                                    {
                                        XmlNode childNode = xmlNodes[0];

                                        // The raw property type must carry exactly one
                                        // ReferentialPropertyAttribute, and the element must carry
                                        // an attribute with that name.
                                        var propAttributes = type.GetCustomAttributes(typeof(ReferentialPropertyAttribute), false);
                                        if (propAttributes.Length != 1)
                                        {
                                            throw new InvalidOperationException(string.Format("Type {0} decorated with the SerializeReferenceOnlyAttribute must have only one property decorated with the ReferentialPropertyAttribute", type.Name));
                                        }

                                        var referentialPropertyAttribute = (ReferentialPropertyAttribute)propAttributes[0];
                                        if (childNode.Attributes.GetNamedItem(referentialPropertyAttribute.Name) == null)
                                        {
                                            throw new InvalidOperationException(string.Format("The node {0} does not have a value for the attribute {1} as specified by the reference attribute specified in type", childNode.Name, referentialPropertyAttribute.Name));
                                        }

                                        PropertyInfo prop = type.GetProperty(referentialPropertyAttribute.Name);
                                        if (prop == null)
                                        {
                                            throw new InvalidOperationException(string.Format("The type {0} does not contain inherited property {1} as specified by the ReferentialPropertyAttribute", type.Name, referentialPropertyAttribute.Name));
                                        }

                                        // A new instance of the property type is created with only
                                        // its key property filled from the attribute text, parsed
                                        // by SetPropertyValue. For example, <Owner Id="42"/> gives
                                        // an Owner whose Id is 42 and whose other members are at
                                        // their defaults.
                                        object t = System.Activator.CreateInstance(type);
                                        this.SetPropertyValue(t, prop, childNode.Attributes[referentialPropertyAttribute.Name].Value);
                                        propertyInfo.SetValue(result, t, null);
                                    }
                                }
                                else if (serializeToNodeAttribute.SimpleStringOnly)
                                {
                                    // This follows the same decryption pattern as CDATA members.
                                    // An encrypted element must hold one CDATA child, which is
                                    // decrypted into a shallow clone when a password is present
                                    // and otherwise stored as ciphertext.
                                    XmlNodeList nodes = node.ChildNodes;
                                    XmlNode theNode = node;
                                    bool clearExisting = true;
                                    if (encryptionRequired)
                                    {
                                        if (nodes.Count != 1)
                                        {
                                            throw new InvalidOperationException(string.Format("Node {0} is decorated with SerializeEncryptedAttribute but does not have exactly one child node of type CDATA with the name {1}.", node.Name, name));
                                        }

                                        XmlNode cNode = nodes[0];
                                        if (cNode.NodeType != XmlNodeType.CDATA)
                                        {
                                            throw new InvalidOperationException(string.Format("Node {0} is decorated with SerializeEncryptedAttribute but child node does not seem to be encrypted.", node.Name));
                                        }

                                        if (!string.IsNullOrEmpty(decryptionPassword))
                                        {
                                            theNode = node.CloneNode(false);
                                            theNode.InnerXml = TestManager.ReadFromCrypt<string>(cNode.InnerText, decryptionPassword);
                                        }
                                        else
                                        {
                                            clearExisting = false;
                                            this.SetPropertyValueFromString(result, cNode.Value);
                                        }
                                    }

                                    if (clearExisting)
                                    {
                                        // Exactly one element named name is required. Its
                                        // InnerText is parsed by SetPropertyValue, so an empty
                                        // element gives null for a Nullable property and an empty
                                        // string for a string property.
                                        nodes = theNode.SelectNodes(name);
                                        if (nodes.Count != 1)
                                        {
                                            throw new InvalidOperationException(string.Format("Can't find exactly one child node with the name {0}.", name));
                                        }

                                        this.SetPropertyValue(result, propertyInfo, nodes[0].InnerText);
                                    }
                                }
                                else
                                {
                                    var elementType = type;
                                    if (type.IsGenericType)
                                    {
                                        elementType = type.GetGenericArguments()[0];
                                    }

                                    var sAttrs = elementType.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), false);
                                    if (sAttrs.Length > 0)
                                    {
                                        var classToNodeAttribute = (SerializeClassToNodeAttribute)sAttrs[0];

                                        var reflectionSerializerType = typeof(ReflectionSerializer<>);
                                        var typedReflectionSerializerType = reflectionSerializerType.MakeGenericType(new[] { elementType });
                                        var reflectionSerializer = Activator.CreateInstance(typedReflectionSerializerType, this.Format, this.UseEncryption);

                                        // For a list member, items are appended to the list
                                        // already present on the new instance. A null list fails
                                        // the IList test below and throws.
                                        if (type.IsGenericType)
                                        {
                                            var value = propertyInfo.GetValue(result, null);

                                            if (!(value is IList))
                                            {
                                                throw new InvalidOperationException("A generic property was decorated with the SerializeToNodeAttribute but its value does not inherit from IList as required");
                                            }

                                            var l = (IList)value;

                                            if (l == null)
                                            {
                                                throw new ArgumentNullException(string.Format("Property {0} in class {1} is null, note they must be initialized before serializing.", propertyInfo.Name, type.Name));
                                            }

                                            bool clearExisting = true;
                                            XmlNode nodeNode = node;
                                            // Decryption works as in the CDATA branch: nodeNode
                                            // receives the plain children when a password is
                                            // present.
                                            if (encryptionRequired)
                                            {
                                                if (node.ChildNodes.Count != 1)
                                                {
                                                    throw new InvalidOperationException(string.Format("Node {0} is decorated with SerializeEncryptedAttribute but does not have exactly one child node with the prop name of {1}.", node.Name, name));
                                                }

                                                XmlNode cNode = node.ChildNodes[0];
                                                if (!string.IsNullOrEmpty(decryptionPassword))
                                                {
                                                    nodeNode = node.CloneNode(false);
                                                    nodeNode.InnerXml = TestManager.ReadFromCrypt<string>(cNode.Value, decryptionPassword);
                                                }
                                                else
                                                {
                                                    clearExisting = false;
                                                    this.SetPropertyValueFromString(result, cNode.Value);
                                                }
                                            }

                                            if (clearExisting)
                                            {
                                                // One wrapper element named after the property is
                                                // expected. Every child named by the element class's
                                                // marker Name, or by its type name, is then read.
                                                // For example, <Items><Item/><Item/></Items> yields
                                                // two items for an Item class with no Name, and an
                                                // empty wrapper adds nothing.
                                                XmlNodeList newNodes = nodeNode.SelectNodes(name);
                                                if (newNodes.Count != 1)
                                                {
                                                    throw new InvalidOperationException(string.Format("Node {0} is decorated with SerializeEncryptedAttribute but does not have exactly one child node with the prop name of {1}.", node.Name, name));
                                                }

                                                newNodes = newNodes[0].SelectNodes(string.IsNullOrEmpty(classToNodeAttribute.Name) ? elementType.Name : classToNodeAttribute.Name);
                                                if (newNodes.Count > 0)
                                                {
                                                    foreach (XmlNode childNode in newNodes)
                                                    {
                                                        // Each item is read by the nested serializer's
                                                        // private DeserializeObject, found by name, with
                                                        // isChildNode false and shouldBeDecrypted as its
                                                        // encryptionRequired. A list marked encrypted
                                                        // therefore expects each item's content as one CDATA
                                                        // section, decrypted with this same password.
                                                        var result1 = typedReflectionSerializerType.GetMethod(MethodBase.GetCurrentMethod().Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reflectionSerializer, new object[] { document, childNode, decryptionPassword, false, shouldBeDecrypted });

                                                        // When the member's marker names a
                                                        // BackReferencePropertyName, each item's property of
                                                        // that name is set to point at the parent object
                                                        // being built.
                                                        if (!string.IsNullOrEmpty(((SerializeToNodeAttribute)attrs[0]).BackReferencePropertyName))
                                                        {
                                                            this.SetTypeBackReferencePropertyValue(result, result1, ((SerializeToNodeAttribute)attrs[0]).BackReferencePropertyName);
                                                        }

                                                        l.Add(result1);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            XmlNode theNode = node;
                                            bool clearExisting = true;
                                            if (encryptionRequired)
                                            {
                                                if (node.ChildNodes.Count != 1)
                                                {
                                                    throw new InvalidOperationException(string.Format("Node {0} is decorated with SerializeEncryptedAttribute but does not have exactly one child node with the prop name of {1}.", node.Name, name));
                                                }

                                                XmlNode cNode = node.ChildNodes[0];
                                                if (!string.IsNullOrEmpty(decryptionPassword))
                                                {
                                                    theNode = node.CloneNode(false);
                                                    theNode.InnerXml = TestManager.ReadFromCrypt<string>(cNode.Value, decryptionPassword);
                                                }
                                                else
                                                {
                                                    clearExisting = false;
                                                    this.SetPropertyValueFromString(result, cNode.Value);
                                                }
                                            }

                                            if (clearExisting)
                                            {
                                                // A single nested object is read from exactly one
                                                // child named after the property, matching the
                                                // propName the writer passes. A missing element,
                                                // such as one left out because the value was null
                                                // when writing, throws here.
                                                XmlNodeList nodes = theNode.SelectNodes(name);
                                                if (nodes.Count != 1)
                                                {
                                                    throw new InvalidOperationException(string.Format("Node {0} does is decorated with SerializeEncryptedAttribute but does not have exactly one child node with the prop name of {1}.", node.Name, name));
                                                }

                                                XmlNode childNode = nodes[0];
                                                var result1 = typedReflectionSerializerType.GetMethod(MethodBase.GetCurrentMethod().Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(reflectionSerializer, new object[] { document, childNode, decryptionPassword, false, shouldBeDecrypted });
                                                if (!string.IsNullOrEmpty(((SerializeToNodeAttribute)attrs[0]).BackReferencePropertyName))
                                                {
                                                    this.SetTypeBackReferencePropertyValue(result, result1, ((SerializeToNodeAttribute)attrs[0]).BackReferencePropertyName);
                                                }

                                                propertyInfo.SetValue(result, result1, null);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException(String.Format("Property {0} decorated with the SerializeToNodeAttribute can only descend from classes that have a SerializeClassToNodeAttribute attachment, type '{1}' does not.", propertyInfo.Name, elementType.Name));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Parses text into a property by switching on the lowercased name of its type, so only the
        /// listed types are supported and any other type throws. Generic properties are accepted
        /// only as Nullable&lt;T&gt;, and the argument's name is used instead; for example, int?
        /// gives Int32 and so the int32 case.
        /// </summary>
        private void SetPropertyValue(object o, PropertyInfo propertyInfo, string value)
        {
            var memberType = propertyInfo.PropertyType.Name;
            var isNullable = false;
            if (propertyInfo.PropertyType.IsGenericType)
            {
                if (propertyInfo.PropertyType.GetGenericTypeDefinition() != typeof(Nullable<>))
                {
                    throw new InvalidOperationException(string.Format("The generic property {0} is not of type Nullable.  Generic types are only supported for the Nullable type.", propertyInfo.Name));
                }

                memberType = propertyInfo.PropertyType.GetGenericArguments()[0].Name;
                isNullable = true;
            }

            // a null value is written as an empty string
            if (isNullable && string.IsNullOrEmpty(value))
            {
                // For Nullable properties this check runs before any parsing, so empty text never
                // reaches the type-specific parsers.
                propertyInfo.SetValue(o, null, null);
                return;
            }

            switch (memberType.ToLowerInvariant())
            {
                case "boolean":
                    // bool.Parse accepts True or False in any letter case, which matches what
                    // ToString wrote. It throws FormatException on any other text, including empty
                    // text for a non-nullable bool.
                    propertyInfo.SetValue(o, bool.Parse(value), null);
                    break;
                case "datetime":
                    {
                        // TryParse reads with the current culture, the same one ToString used when
                        // writing. Unparsable text sets null for a nullable DateTime and throws
                        // for a plain one.
                        var attempt = new DateTime();
                        if (DateTime.TryParse(value, out attempt))
                        {
                            propertyInfo.SetValue(o, attempt, null);
                        }
                        else if (isNullable)
                        {
                            propertyInfo.SetValue(o, null, null);
                        }
                        else
                        {
                            throw new InvalidOperationException(string.Format("Cant parse '{0}' to {1} in property {2}", value, memberType, propertyInfo.Name));
                        }
                    }

                    break;
                case "guid":
                    // new Guid(text) accepts the standard Guid formats and throws FormatException
                    // on anything else.
                    propertyInfo.SetValue(o, new Guid(value), null);
                    break;
                case "int32":
                    {
                        var attempt = new int();
                        // This follows the same pattern as datetime: "12" sets 12, while "abc"
                        // sets null for int? and throws for int. Values outside the Int32 range
                        // also fail TryParse.
                        if (Int32.TryParse(value, out attempt))
                        {
                            propertyInfo.SetValue(o, attempt, null);
                        }
                        else if (isNullable)
                        {
                            propertyInfo.SetValue(o, null, null);
                        }
                        else
                        {
                            throw new InvalidOperationException(string.Format("Cant parse '{0}' to {1} in property {2}", value, memberType, propertyInfo.Name));
                        }
                    }

                    break;
                case "int64":
                    // long.Parse throws on empty or malformed text and throws OverflowException
                    // outside the Int64 range. There is no nullable fallback in this case.
                    propertyInfo.SetValue(o, long.Parse(value), null);
                    break;
                case "string":
                    // Strings are stored exactly as read, so an empty value gives an empty string,
                    // not null.
                    propertyInfo.SetValue(o, value, null);
                    break;
                case "person":
                    // Person builds itself from the text through FromString.
                    var p = new Person();
                    p.FromString(value);
                    propertyInfo.SetValue(o, p, null);
                    break;
                case "gender":
                    // The raw text is assigned unchanged, so the property must accept a string
                    // value.
                    propertyInfo.SetValue(o, value, null);
                    break;
                case "testquestiontype":
                    // Enum.Parse accepts a member name, as written by ToString, or a numeric
                    // string. It throws ArgumentException for an unknown name, and name matching
                    // is case-sensitive.
                    var testQuestionType = (TestQuestionType)Enum.Parse(typeof(TestQuestionType), value);
                    propertyInfo.SetValue(o, testQuestionType, null);
                    break;
                case "testtype":
                    var testType = (TestType)Enum.Parse(typeof(TestType), value);
                    propertyInfo.SetValue(o, testType, null);
                    break;
                case "timespan":
                    // TimeSpan.Parse reads the [d.]hh:mm:ss form that ToString produces.
                    var tsValue = TimeSpan.Parse(value);
                    propertyInfo.SetValue(o, tsValue, null);
                    break;
                default:
                    // This is reached for any other type name, including Nullable arguments not
                    // listed above.
                    throw new InvalidOperationException(String.Format("Type '{0}' is not supported by the Serializer.", memberType));
            }
        }

        /// <summary>
        /// Stores undecrypted ciphertext in the property named by the class marker's
        /// EncryptedValuePropertyName; this is the reverse of GetValueAsString on the writing side.
        /// It throws if the class marker is missing, if that name is blank, or if no public
        /// property has that name. The first property matching the exact name is used.
        /// </summary>
        private void SetPropertyValueFromString(T o, string value)
        {
            var type = o.GetType();
            var attrs = type.GetCustomAttributes(typeof(SerializeClassToNodeAttribute), false);
            if (attrs.Length > 0)
            {
                var serializeClassToNodeAttribute = (SerializeClassToNodeAttribute)attrs[0];
                if (string.IsNullOrEmpty(serializeClassToNodeAttribute.EncryptedValuePropertyName))
                {
                    throw new InvalidOperationException(string.Format("EncryptedValuePropertyName value in type {0} was not initialized but is required.", type.Name));
                }

                var properties = type.GetProperties();
                foreach (var propertyInfo in properties)
                {
                    if (propertyInfo.Name.Equals(serializeClassToNodeAttribute.EncryptedValuePropertyName))
                    {
                        // The value is assigned as a string, so that property must be
                        // string-typed.
                        propertyInfo.SetValue(o, value, null);
                        return;
                    }
                }

                throw new InvalidOperationException(string.Format("Class Attribute EncryptedValuePropertyName is set to {0} but no property of this name exists on type {1}.", serializeClassToNodeAttribute.EncryptedValuePropertyName, type.Name));
            }

            throw new InvalidOperationException(string.Format("Type {1} was not decorated with {0} attribute but is required by the Serializer.", typeof(SerializeClassToNodeAttribute).Name, type.Name));
        }

        /// <summary>
        /// Links a nested object back to its parent by setting element's property named
        /// backReferencePropertyName to item. The property's declared type must equal the parent's
        /// runtime type exactly, so a base class or interface type fails the check and throws.
        /// </summary>
        private void SetTypeBackReferencePropertyValue(T item, object element, string backReferencePropertyName)
        {
            var type = item.GetType();

            var subType = element.GetType();
            var backLinkProp = subType.GetProperty(backReferencePropertyName);
            if (backLinkProp == null)
            {
                throw new InvalidOperationException(string.Format("The specified back reference property '{0}' was not found in its parent type '{1}', please check spelling.", backReferencePropertyName, subType.Name));
            }

            if (backLinkProp.PropertyType != type)
            {
                throw new InvalidOperationException(string.Format("The spefied back reference '{0}' has a type of '{1}' when type '{2}' was expected.", backReferencePropertyName, backLinkProp.PropertyType.Name, type.Name));
            }

            backLinkProp.SetValue(element, item, null);
        }
    }
}
