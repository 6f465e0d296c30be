/*
 * Converts objects of type T to and from XML strings by reading serialization attributes on T's
 * class and public properties. Serialize and Deserialize pin the thread culture to invariant and
 * hand off to SerializeRecursive and deserializeRecursive. For a property whose class is itself
 * attributed, each recursion creates a serializer for that class: through the interface when
 * writing, and through a reflective call to the private method when reading. Attribute lookups go
 * through static caches that each closed generic type keeps for itself. Encrypted content travels
 * as a single CDATA child, produced by StringCrypt or taken from an already encrypted entity's
 * stored value.
 */
#region References

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml;
using iSET.Client.BussinesLogic;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;

#endregion

namespace Zenritro.ZENLELIX.Business.ModelCP2.Serialization
{
  /// <summary>
  /// T needs a parameterless constructor because deserializeRecursive starts every read with new
  /// T(), and the reflective Activator calls need a public (format, bool) constructor. Static
  /// fields of a generic class belong to each closed type, so ReflectionSerializerCached&lt;A&gt;
  /// and ReflectionSerializerCached&lt;B&gt; keep separate caches.
  /// </summary>
  public class ReflectionSerializerCached<T> : ISerializer<T>, Serialization.IReflectionSerializer where T : new()
  {
    #region Fields

    /// <summary>
    /// Milliseconds the last Serialize call spent building the XML tree. Each call overwrites it,
    /// and Deserialize never sets it.
    /// </summary>
    public long TimeXML;
    /// <summary>
    /// Milliseconds the last Serialize call spent rendering OuterXml, measured separately from
    /// TimeXML on the same reset stopwatch.
    /// </summary>
    public long TimeToString;

    #endregion

    /// <summary>
    /// One serializer instance per requested type, created on first request with this class's
    /// constructor signature and shared by every later caller of the same closed type.
    /// </summary>
    private static Dictionary<Type, IReflectionSerializer> serializers = new Dictionary<Type, IReflectionSerializer>(10);

    /// <summary>
    /// Double-checked lookup: the unlocked ContainsKey skips the lock once the entry exists. The
    /// target type must accept (Format, UseEncryption), and the 'as' cast stores null for a type
    /// that does not implement IReflectionSerializer. Later calls with a different Format or
    /// UseEncryption still get the instance built by the first call, because only the type is the
    /// key.
    /// </summary>
    private static IReflectionSerializer getSerializerInstance(Type t, ReflectionSerializationFormat Format, bool UseEncryption)
    {
      if (!serializers.ContainsKey(t))
      {
        // The second ContainsKey under the lock stops two threads that both missed the first check
        // from adding the same key, which Dictionary.Add rejects with an ArgumentException.
        lock ((serializers as ICollection).SyncRoot)
        {
          if (!serializers.ContainsKey(t))
            serializers.Add(t, Activator.CreateInstance(t, Format, UseEncryption) as IReflectionSerializer);
        }
      }
      return serializers[t];
    }

    /// <summary>
    /// Two-level cache: attribute type first, then class type, then the array GetCustomAttributes
    /// returned. An empty array is cached too, so a missing attribute is not looked up again.
    /// </summary>
    private static Dictionary<Type, Dictionary<Type, object[]>> attrCacheByType = new Dictionary<Type, Dictionary<Type, object[]>>(10);
    /// <summary>
    /// Same layout as attrCacheByType, but the inner key is the string built in getMemberAttributes
    /// from the reflected type's full name and the member name.
    /// </summary>
    private static Dictionary<Type, Dictionary<String, object[]>> attrCacheByMember = new Dictionary<Type, Dictionary<string, object[]>>(10);

    /// <summary>
    /// The cache key does not include inherit. Whichever inherit value first fills an entry is the
    /// one every later call for that class and attribute type gets back.
    /// </summary>
    private static object[] getTypeAttributes(Type classType, Type attrType, bool inherit = false)
    {
      #region Add to attr collection if not exists

      // The first block creates the inner dictionary for a new attribute type and seeds it with
      // this class, so the second block finds the entry already present and does nothing.
      if (!attrCacheByType.ContainsKey(attrType))
      {
        lock ((attrCacheByType as ICollection).SyncRoot)
        {
          if (!attrCacheByType.ContainsKey(attrType))
          {
            var dict = new Dictionary<Type, object[]>(10);
            dict.Add(classType, classType.GetCustomAttributes(attrType, inherit));
            attrCacheByType.Add(attrType, dict);
          }
        }
      }
      // The second block covers an attribute type that is already cached for other classes but has
      // never been asked about this class.
      if (!attrCacheByType[attrType].ContainsKey(classType))
      {
        lock ((attrCacheByType as ICollection).SyncRoot)
        {
          if (!attrCacheByType[attrType].ContainsKey(classType))
            attrCacheByType[attrType].Add(classType, classType.GetCustomAttributes(attrType, inherit));
        }
      }
      #endregion

      // The array can be empty. Callers test Length before indexing, except where a type is
      // required to carry the attribute.
      return attrCacheByType[attrType][classType];  
    }

    private static object[] getMemberAttributes(MemberInfo memberInfo, Type attrType, bool inherit = false)
    {
      // Example key: a property Total seen through type Shop.Order becomes "Shop.Order Total".
      // ReflectedType is the type the PropertyInfo was obtained from, so the same inherited
      // property read through two derived types is cached under two keys.
      string memberFullName = memberInfo.ReflectedType.FullName + " " + memberInfo.Name;
      #region Add to attr collection if not exists

      // Same two-step fill as getTypeAttributes: create and seed the inner dictionary for a new
      // attribute type, then add a missing member entry, each checked again under the lock.
      if (!attrCacheByMember.ContainsKey(attrType))
      {
        lock ((attrCacheByMember as ICollection).SyncRoot)
        {
          if (!attrCacheByMember.ContainsKey(attrType))
          {
            var dict = new Dictionary<string, object[]>(10);
            dict.Add(memberFullName, memberInfo.GetCustomAttributes(attrType, inherit));
            attrCacheByMember.Add(attrType, dict);
          }
        }
      }
      if (!attrCacheByMember[attrType].ContainsKey(memberFullName))
      {
        lock ((attrCacheByMember as ICollection).SyncRoot)
        {
          if (!attrCacheByMember[attrType].ContainsKey(memberFullName))
            attrCacheByMember[attrType].Add(memberFullName, memberInfo.GetCustomAttributes(attrType, inherit));
        }
      } 
      #endregion

      return attrCacheByMember[attrType][memberFullName];  
    }

    /// <summary>
    /// format is the flag set that decides which property and class attributes apply. useEncryption
    /// defaults to true, and nested serializers inherit both values.
    /// </summary>
    public ReflectionSerializerCached(ReflectionSerializationFormat format, bool useEncryption = true)
    {
      this.Format = format;
      this.UseEncryption = useEncryption;
    }

    /// <summary>
    /// Each attribute applies when (attribute.Format &amp; Format) == Format, so the attribute must
    /// contain every bit of this value. Example with flags A and B: an attribute marked A|B applies
    /// to a serializer with Format A, because (A|B)&amp;A = A. An attribute marked A does not apply
    /// to a serializer with Format A|B, because A&amp;(A|B) = A, which is not A|B.
    /// </summary>
    private ReflectionSerializationFormat Format{ get; set; }
    /// <summary>
    /// Gates the final StringCrypt.Encrypt step in SerializeRecursive, getEncryptionPassword, and
    /// every decryption decision in deserializeRecursive.
    /// </summary>
    private bool UseEncryption{ get; set; }

    #region ISerializer<T> Members
    
    /// <summary>
    /// The invariant culture makes the parsers in setPropertyValue (DateTime.TryParse,
    /// Decimal.Parse, TimeSpan.Parse) read the same format Serialize wrote. The finally block
    /// restores both cultures even when parsing or decryption throws. password is used only for the
    /// root's encrypted content and for nested elements, which receive the same value.
    /// </summary>
    public T Deserialize(String source, String password = null)
    {
      var currentCultureBefore = Thread.CurrentThread.CurrentCulture;
      var currentUICultureBefore = Thread.CurrentThread.CurrentUICulture;
      try
      {
        Thread.CurrentThread.CurrentCulture  = Thread.CurrentThread.CurrentUICulture =  CultureInfo.InvariantCulture;
        var xmlSource = new XmlDocument();
        // With a null XmlResolver, LoadXml does not fetch external DTDs or entities referenced by
        // the input.
        xmlSource.XmlResolver = null;
        xmlSource.LoadXml(source);
        // The count covers every document-level node, so an XML declaration or a comment next to
        // the root element also makes it exceed one and throws.
        if (xmlSource.ChildNodes.Count != 1)
        {
          throw new InvalidOperationException("Source document does have more than one root node");
        }
        return deserializeRecursive(xmlSource, xmlSource.ChildNodes[0], password, true);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = currentCultureBefore;
        Thread.CurrentThread.CurrentUICulture = currentUICultureBefore;
      }
    }

    /// <summary>
    /// The root call passes no password. SerializeRecursive takes it from the class's own password
    /// property when T is marked SerializeEncrypted. Under the invariant culture, ToString on
    /// values writes forms such as "1.5" for a decimal, which Deserialize can parse back.
    /// </summary>
    public String Serialize(T source)
    {
      var currentCultureBefore = Thread.CurrentThread.CurrentCulture;
      var currentUICultureBefore = Thread.CurrentThread.CurrentUICulture;
      try
      {
        Thread.CurrentThread.CurrentCulture  = Thread.CurrentThread.CurrentUICulture =  CultureInfo.InvariantCulture;
        var xmlObject = new XmlDocument();
        var localStopWatch = new Stopwatch();
        localStopWatch.Start();
        // SerializeRecursive returns null when source is null or T lacks
        // SerializeClassToNodeAttribute.
        xmlObject.AppendChild(SerializeRecursive(xmlObject, source, true));
        localStopWatch.Stop();
        TimeXML = localStopWatch.ElapsedMilliseconds;
        // Reset zeroes the elapsed time, so TimeToString measures only the OuterXml rendering and
        // not the tree building.
        localStopWatch.Reset();
        localStopWatch.Start();
        var result = xmlObject.OuterXml;
        localStopWatch.Stop();
        TimeToString = localStopWatch.ElapsedMilliseconds;
        return result;
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = currentCultureBefore;
        Thread.CurrentThread.CurrentUICulture = currentUICultureBefore;
      }
      
    }
    
    #endregion
    
    /// <summary>
    /// Writes the properties of source as seen through typeof(T), not through source's runtime
    /// type, so a derived instance yields only T's public properties. Each property goes through
    /// three independent passes (XML attribute, CDATA, child node), and a property marked for
    /// several is written once per matching pass. Nested serializers call back into this method
    /// through IReflectionSerializer with isRoot false, a password chosen by the parent and, for
    /// singular properties, the element name to use.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public XmlNode SerializeRecursive(XmlDocument xml, Object source, bool isRoot = false, String password = null, String nextNodeName = null)
    {
      XmlNode result = null;
      if (source != null)
      {
        // Without SerializeClassToNodeAttribute on T, result stays null and nothing of source is
        // written.
        var attributes = getTypeAttributes(typeof (T),typeof (SerializeClassToNodeAttribute), false);
        if (attributes.Length > 0)
        {
          var classAttribute = (SerializeClassToNodeAttribute) attributes[0];
          // Name precedence: nextNodeName, then the attribute's Name, then T's simple name.
          // Example: a nested call with nextNodeName "Owner" produces <Owner> even if the class
          // attribute says "Person"; with both empty and T = Person the element is <Person>.
          result = xml.CreateNode(XmlNodeType.Element, !String.IsNullOrEmpty(nextNodeName) ? nextNodeName : (String.IsNullOrEmpty(classAttribute.Name) ? typeof (T).Name : classAttribute.Name), String.Empty);
          var entityIsEncrypted = false;

          // Only the root takes its password from itself. Nested entities get theirs from the
          // parent through getEncryptionPassword, and entityIsEncrypted can only become true here.
          if (isRoot)
          {
            //if it's the root we have to encrypt with the class encryption password
            attributes = getTypeAttributes(typeof(T), typeof(SerializeEncryptedAttribute), false);
            if (attributes.Length > 0)
            {
              var classEncryptedAttribute = (SerializeEncryptedAttribute)attributes[0];
              if ((classEncryptedAttribute.Format & this.Format) == this.Format)
              {
                // The class-level encryption attribute requires a PersistentObject, because
                // IsAlreadyEncrypted decides between encrypting now and reusing stored encrypted
                // text.
                var persistentObj = source as PersistentObject;
                if (persistentObj == null)
                {
                  throw new InvalidCastException(String.Format("XML Serializer attribute {0} can only be added to classes inheriting {1}", typeof(T).Name, typeof(PersistentObject).Name));
                }
                // Remembered for the end of the method, where an already encrypted root's children
                // are replaced by its stored encrypted value.
                entityIsEncrypted = persistentObj.IsAlreadyEncrypted;
                if (!persistentObj.IsAlreadyEncrypted)
                {
                  // Linear scan for the exact property name. No match or a null value leaves
                  // password as passed in, null from Serialize, so the final encryption step is
                  // skipped.
                  foreach (PropertyInfo prop in typeof(T).GetProperties())
                  {
                    if (prop.Name.Equals(classAttribute.EncryptionPasswordPropertyName))
                    {
                      var propValue = prop.GetValue(source, null);
                      if (propValue == null)
                      {
                        break;
                      }
                      password = propValue.ToString();
                      break;
                    }
                  }
                }
              }
            }
          }

          #region Serialize All Properties

          // The runtime does not guarantee the order in which GetProperties returns properties.
          // Deserialization selects child elements by name, so element order in the output does
          // not matter when reading back.
          foreach (PropertyInfo prop in typeof (T).GetProperties())
          {
            #region Attribute (1st priority)
            // XML attributes hold the value's ToString. A null becomes an empty string, which
            // setPropertyValue reads back as null for Nullable properties and as a parse failure
            // or empty string for others.
            attributes = getMemberAttributes(prop, typeof (SerializeToAttributeAttribute), false);
            if (attributes.Length > 0)
              {
                var attr = (SerializeToAttributeAttribute) attributes[0];
                  if ((attr.Format & this.Format) == this.Format)
                  {
                    var val = prop.GetValue(source, null);
                    var xmlAttr = xml.CreateAttribute(String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name);
                    xmlAttr.Value = val != null ? val.ToString() : String.Empty;
                    result.Attributes.Append(xmlAttr);
                }
              }
            #endregion

            #region CDATA Node (2nd priority)
            attributes = getMemberAttributes(prop, typeof (SerializeToCDataAttribute), false);
            if (attributes.Length > 0)
            {
              var attr = (SerializeToCDataAttribute) attributes[0];
                if ((attr.Format & this.Format) == this.Format)
                {
                  var nodeName = String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name;
                  var propVal = prop.GetValue(source, null);

                  var isPropValueEncrypted = false;
                  // Only a PersistentObject value is checked for IsAlreadyEncrypted, read through
                  // the declared property type. Any other value takes the plain path.
                  if (propVal is PersistentObject)
                  {
                    isPropValueEncrypted = (bool)prop.PropertyType.GetProperty("IsAlreadyEncrypted").GetValue(propVal, null);
                  }

                  // An already encrypted value is written as a CDATA section holding the stored
                  // value of the property that the nested class's EncryptedValuePropertyName
                  // names, appended directly to the result element.
                  if (isPropValueEncrypted)
                  {
                    var val = xml.CreateNode(XmlNodeType.CDATA, nodeName, String.Empty);
                    // The property's declared type must carry SerializeClassToNodeAttribute.
                    // Indexing [0] on an empty array throws IndexOutOfRangeException.
                    val.Value = getPropertyValue(
                      ((SerializeClassToNodeAttribute)getTypeAttributes(prop.PropertyType, typeof(SerializeClassToNodeAttribute), false)[0]).EncryptedValuePropertyName, propVal);
                    result.AppendChild(val);
                  }
                  else
                  {
                    var val = xml.CreateNode(XmlNodeType.CDATA, nodeName, String.Empty);
                    if (propVal != null)
                    {
                      // Byte arrays are Base64 encoded as they are. Any other value is first run
                      // through BinaryFormatter, so it must be serializable by it.
                      if (propVal is Byte[])
                      {
                        val.Value = Convert.ToBase64String((Byte[])propVal);
                      }
                      else
                      {
                        using (var memStr = new MemoryStream())
                        {
                          var binaryFormatter = new BinaryFormatter();
                          binaryFormatter.Serialize(memStr, propVal);
                          val.Value = Convert.ToBase64String(memStr.GetBuffer());
                        }
                      }
                    }
                    // The wrapper element is always written. Example: a null value or an empty
                    // byte array gives an empty Base64 string, so no CDATA child is added, and
                    // deserializeRecursive leaves such a property at its constructed default.
                    var node = xml.CreateNode(XmlNodeType.Element, nodeName, String.Empty);
                    if (!String.IsNullOrEmpty(val.Value))
                    {
                      node.AppendChild(val);
                    }
                    result.AppendChild(node);                    
                  }                  
                }
            }
            #endregion

            #region Node (3nd priority)
            // Node pass: a reference key, a simple text node, or a full nested object or list
            // produced by a serializer for the property's class.
            attributes = getMemberAttributes(prop, typeof (SerializeToNodeAttribute), false);
            if (attributes.Length > 0)
              {
              var attr = (SerializeToNodeAttribute) attributes[0];
                if ((attr.Format & this.Format) == this.Format)
                {
                  var node = xml.CreateNode(XmlNodeType.Element,
                                            String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name, String.Empty);
                  // ReferenceOnly writes an empty element carrying only the referenced object's
                  // key property, named by ReferentialPropertyAttribute on its type. For a generic
                  // property type, the first generic argument is the type inspected.
                  if (attr.ReferenceOnly)
                  {
                    var val = prop.GetValue(source, null);
                    if (val != null)
                    {
                      var propertyType = prop.PropertyType;
                      if (propertyType.IsGenericType)
                      {
                        propertyType = propertyType.GetGenericArguments()[0];
                      }
                      var refPropAttributes = getTypeAttributes(propertyType ,typeof(ReferentialPropertyAttribute), false);
                      if (refPropAttributes.Length > 0)
                      {
                        var referentialProperty = (ReferentialPropertyAttribute) refPropAttributes[0];
                        foreach (PropertyInfo refProp in propertyType.GetProperties())
                        {
                          if (refProp.Name.Equals(referentialProperty.Name))
                          {
                            var rPropVal = refProp.GetValue(val, null);
                            // A null key leaves the element unattached. Nothing is written for
                            // this property, and the ReferenceOnly branch of deserializeRecursive
                            // skips it because it finds no matching element.
                            if (rPropVal == null)
                            {
                              break;
                            }
                            var newAttr = xml.CreateAttribute(referentialProperty.Name);
                            newAttr.Value = rPropVal.ToString();
                            node.Attributes.Append(newAttr);
                            // The element is attached only here, once a non-null key has been
                            // written. A property type without ReferentialPropertyAttribute, a
                            // missing key property or a null reference produce no output.
                            result.AppendChild(node);
                            break;
                          }
                        }
                      }
                    }
                  }
                  else
                  {
                    var type = prop.PropertyType;
                    // SimpleStringOnly writes the value's invariant text as element text and
                    // always appends the element, empty when the value is null. Reading it back
                    // goes through setPropertyValue, so the property type must be one it handles.
                    if (attr.SimpleStringOnly)
                    {
                      var val = prop.GetValue(source, null);
                      if (val != null)
                      {
                        node.InnerText = Convert.ToString(val, CultureInfo.InvariantCulture);
                      }
                      result.AppendChild(node);
                    }
                    else
                    {
                      // For a generic property such as List<Item>, the class that must carry
                      // SerializeClassToNodeAttribute is Item, the first generic argument.
                      Type classType;
                      if (type.IsGenericType)
                      {
                        classType = type.GetGenericArguments()[0];
                      }
                        else
                        {
                        classType = type;
                      }

                      attributes = getTypeAttributes(classType ,typeof(SerializeClassToNodeAttribute), false);
                      if (attributes.Length > 0)
                      {
                        var classAttr = (SerializeClassToNodeAttribute) attributes[0];
                        // A new serializer for the nested class is created for each such property
                        // with this serializer's Format and UseEncryption. The serializers cache
                        // is not consulted.
                        var genericType = typeof (ReflectionSerializerCached<>).MakeGenericType(classType);
                        var serializer = Activator.CreateInstance(genericType, this.Format, this.UseEncryption) as IReflectionSerializer;
                        XmlNode childNode = null;
                        // Collection branch: one wrapper element named for the property, holding
                        // one child element per item.
                        if (type.IsGenericType)
                        {
                            //collections
                            var propVal = prop.GetValue(source, null);
                            // A null property value fails this type test too, so a null list
                            // throws InvalidOperationException here.
                            if (!(propVal is System.Collections.IList))
                          {
                            throw new InvalidOperationException("Cannot recognize property value class as a list");
                          }
                          var objlist = (System.Collections.IList) propVal;
                          if (objlist == null)
                            throw new ArgumentNullException(String.Format("Property {0}.{1} is null.", prop.Name, type.Name));
                          if (objlist.Count > 0)
                          {
                            foreach (var entity in objlist)
                            {
                              // Every item's class must expose a bool IsAlreadyEncrypted property.
                              // GetProperty returns null otherwise, and the GetValue call fails.
                              var childIsEncrypted =
                                (bool)classType.GetProperty("IsAlreadyEncrypted").GetValue(entity, null);
                              // An already encrypted item gets an empty password so the nested
                              // call does not encrypt it again. Its content is swapped for the
                              // stored encrypted value just below. Any other item gets a password
                              // only if the property is marked SerializeEncrypted for this Format.
                              var entityPassword = childIsEncrypted
                                                      ? string.Empty
                                                      : getEncryptionPassword(prop, classType, entity);
                              childNode = serializer.SerializeRecursive(xml, entity, false, entityPassword, null);
                              // The nested call passes isRoot false, so it never does the
                              // IsAlreadyEncrypted swap itself. The parent replaces the item's
                              // children with a CDATA of the item's stored encrypted value.
                              if (childIsEncrypted)
                              {
                                var contentEncrypted = xml.CreateNode(XmlNodeType.CDATA, childNode.Name, string.Empty);
                                contentEncrypted.Value = this.getPropertyValue(
                                  classAttr.EncryptedValuePropertyName, entity);
                                // Removing from the last index down keeps the remaining indices
                                // valid while ChildNodes shrinks.
                                for (int nodeIdx = childNode.ChildNodes.Count - 1; nodeIdx >= 0; nodeIdx--)
                                {
                                  childNode.RemoveChild(childNode.ChildNodes[nodeIdx]);
                                }
                                childNode.AppendChild(contentEncrypted);
                              }

                              node.AppendChild(childNode);
                            }
                            // For a non-empty list the wrapper node becomes the node to append. An
                            // empty list gets a new empty element with the same name instead, so
                            // reading back still finds exactly one wrapper element.
                            childNode = node;
                          }
                          else
                          {
                            childNode = xml.CreateNode(XmlNodeType.Element, String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name, String.Empty);
                          }                          
                        }
                        else
                        {               
                            //singular class
                            var propVal = prop.GetValue(source, null);
                            // A null singular value leaves childNode null, and no element is
                            // written. When reading back, only a property marked Optional
                            // tolerates the missing element.
                            if (propVal != null)
                            {
                              var childIsEncrypted =
                                (bool)classType.GetProperty("IsAlreadyEncrypted").GetValue(propVal, null);
                              var entityPassword = childIsEncrypted
                                                      ? string.Empty
                                                      : getEncryptionPassword(prop, classType, propVal);
                              // The nested element takes the property's name (attribute Name or
                              // property name), not the class name, so deserializeRecursive can
                              // find it by nodeName.
                              childNode = serializer.SerializeRecursive(xml, propVal, false, entityPassword, String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name);

                              if (childIsEncrypted)
                              {
                                var contentEncrypted = xml.CreateNode(XmlNodeType.CDATA, childNode.Name, string.Empty);
                                contentEncrypted.Value = this.getPropertyValue(
                                  classAttr.EncryptedValuePropertyName, propVal);
                                for (int nodeIdx = childNode.ChildNodes.Count - 1; nodeIdx >= 0; nodeIdx--)
                                {
                                  childNode.RemoveChild(childNode.ChildNodes[nodeIdx]);
                                }
                                childNode.AppendChild(contentEncrypted);
                              }
                            }
                        }
                        if (childNode != null)
                        {
                          result.AppendChild(childNode);
                        }
                      }
                        else
                        {
                          throw new InvalidOperationException(String.Format("The property {0} must have a {1} attribute", prop.Name, classType.Name));
                      }
                    }
                  }
              }
            }
            #endregion
          }
          // An entity that is already encrypted drops every child node written above and keeps one
          // CDATA of its stored encrypted value. XML attributes are not child nodes, so they stay
          // on the element. Returning here skips the password encryption below.
          if (entityIsEncrypted)
          {
            var entityInProperties = getPropertyValue(classAttribute.EncryptedValuePropertyName, source);
            for (int nodeIdx = result.ChildNodes.Count - 1;nodeIdx >=0;nodeIdx--)
            {
              result.RemoveChild(result.ChildNodes[nodeIdx]);
            }
            result.AppendChild(xml.CreateCDataSection(entityInProperties));
            return result;
          }  
          #endregion
        }
      }
      // Encrypts the element's inner XML with the password and replaces the children by one CDATA
      // of the result. Attributes stay readable. Example: <Order Id="5"><Total>..</Total></Order>
      // becomes <Order Id="5"> holding only a CDATA section.
      if (!String.IsNullOrEmpty(password) && UseEncryption)
      {
        var encStr = StringCrypt.Encrypt(result.InnerXml, password);
        for (int nodeIdx = result.ChildNodes.Count - 1; nodeIdx >= 0; nodeIdx--)
        {
          result.RemoveChild(result.ChildNodes[nodeIdx]);
        }
        result.AppendChild(xml.CreateCDataSection(encStr));
      }
      return result;
    }

    #region Serialize Methods
    /// <summary>
    /// Returns an empty string, meaning no encryption, when UseEncryption is off or the property
    /// lacks a SerializeEncryptedAttribute matching Format. Otherwise the entity's class must name
    /// a password property whose value is non-null and non-empty, and each missing piece throws its
    /// own InvalidOperationException.
    /// </summary>
    private String getEncryptionPassword(PropertyInfo prop, Type type, Object entity)
    {
      if (!UseEncryption)
        return string.Empty;
      var attributes = getMemberAttributes(prop, typeof(SerializeEncryptedAttribute), false);
      if (attributes.Length > 0)
      {
        var attr = (SerializeEncryptedAttribute)attributes[0];
        if ((attr.Format & this.Format) == this.Format)
        {
          attributes = getTypeAttributes(type, typeof(SerializeClassToNodeAttribute), false);
          if (attributes.Length > 0)
          {
            var attrClass = (SerializeClassToNodeAttribute)attributes[0];
            if (String.IsNullOrEmpty(attrClass.EncryptionPasswordPropertyName))
              throw new InvalidOperationException(String.Format("The entity '{0}' must have a EncryptionPasswordPropertyName configured in its SerializeClassToNodeAttribute"
                , type.Name));
            // An exact name match returns or throws at once. Falling out of the loop means the
            // named property does not exist on the type.
            foreach (PropertyInfo passwordProp in type.GetProperties())
            {
              if (passwordProp.Name.Equals(attrClass.EncryptionPasswordPropertyName))
              {
                var passwordObj = passwordProp.GetValue(entity, null);
                if (passwordObj != null)
                {
                  var passwordStr = passwordObj.ToString();
                  if (!String.IsNullOrEmpty(passwordStr))
                    return passwordStr;
                }
                throw new InvalidOperationException(String.Format("The entity password property {0} does not exist or is null and it's necessary to encrypt the entity."
                  , attrClass.EncryptionPasswordPropertyName));
              }
            }
            throw new InvalidOperationException(String.Format("The property '{0}' must exist in the class '{1}' in order to encrypt the entity"
              , attrClass.EncryptionPasswordPropertyName, type.Name));
          }
          else
            throw new InvalidOperationException(String.Format("The class '{0}' must have a SerializeClassToNodeAttribute configured in order to encrypt the entity"
              , type.Name));
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Returns the named property's value as text for building CDATA of already encrypted entities.
    /// The name must be non-empty and exist on the runtime type, and the value must be non-null
    /// because ToString is called on it.
    /// </summary>
    private String getPropertyValue(String propertyName, Object entity)
    {
      var entityType = entity.GetType();
      if (String.IsNullOrEmpty(propertyName))
      {
        throw new InvalidOperationException("Property name cannot be null");
      }
      var property = entityType.GetProperty(propertyName);
      if (property == null)
      {            
        throw new InvalidOperationException(String.Format("The property {0} does not exist in the type {1}", propertyName, entityType.Name));
      }
      return property.GetValue(entity, null).ToString();
    }
    #endregion

    #region Deserialize Methods
    /// <summary>
    /// NoInlining keeps MethodBase.GetCurrentMethod returning this method, whose name the
    /// nested-object branches use to find and invoke the same private method on the nested
    /// serializer. A new T is created before any check, so a null node or a T without
    /// SerializeClassToNodeAttribute yields a default-constructed object. isDecrypted true means
    /// each property pass expects this node's content as a single CDATA to decrypt.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private T deserializeRecursive(XmlDocument xml, XmlNode source, String password = null, bool isRoot = false, bool isDecrypted = false)
    {
      var result = new T();
      if (source != null)
      {
        var attributes = getTypeAttributes(typeof (T), typeof(SerializeClassToNodeAttribute), false);
        if (attributes.Length > 0)
        {
          var classAttribute = (SerializeClassToNodeAttribute)attributes[0];
          
          // Only the root derives isDecrypted from T's own class attribute. Nested calls receive
          // it as the parent's isEntityEncrypted for the property being read.
          if (isRoot)
          {
            attributes = getTypeAttributes(typeof(T), typeof(SerializeEncryptedAttribute), false);
            if (attributes.Length > 0)
            {            
              var encryptionAttr = (SerializeEncryptedAttribute)attributes[0];
              isDecrypted = (encryptionAttr.Format & this.Format) == this.Format && UseEncryption;
            }
          }

          // isEntityEncrypted applies to this property's nested objects only: it is passed as
          // isDecrypted to the nested call and is not used for the property's own reading here.
          foreach (PropertyInfo prop in typeof(T).GetProperties())
          {
            // begin for attribute iteration
            var isEntityEncrypted = false;
            if (this.UseEncryption)
            {
              var propDecryptAttributes = getMemberAttributes(prop, typeof (SerializeEncryptedAttribute), false);
              if (propDecryptAttributes.Length > 0)
              {
                var decryptAttr = (SerializeEncryptedAttribute) propDecryptAttributes[0];
                if ((decryptAttr.Format & this.Format) == this.Format)
                {
                  isEntityEncrypted = true;
                }
              } 
            }           
            #region Attribute (1st priority)
            // XML attributes are read straight from source, even when its content is encrypted,
            // matching Serialize, which leaves attributes outside the encrypted CDATA.
            attributes = getMemberAttributes(prop, typeof (SerializeToAttributeAttribute), false);
            if (attributes.Length > 0)
              {
                var attr = (SerializeToAttributeAttribute) attributes[0];
                 if ((attr.Format & this.Format) == this.Format)
                {
                  var nodeName = String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name;
                  // The attribute must be present. A missing one makes the indexer return null,
                  // and reading Value throws.
                  var value = source.Attributes[nodeName].Value;
                  setPropertyValue(result, prop, value);                
                }
              }
            #endregion

            #region CDATA Node (2nd priority)
            attributes = getMemberAttributes(prop, typeof (SerializeToCDataAttribute), false);
            if (attributes.Length > 0)
            {
              var attr = (SerializeToCDataAttribute) attributes[0];
                if ((attr.Format & this.Format) == this.Format)
                {
                  var nodeName = String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name;
                  var valueNode = source;
                  var processNode = true;
                  // Decryption is repeated in every pass and for every property of an encrypted
                  // element, because valueNode is local to each pass.
                  if (isDecrypted)
                  {
                    var decryptedChildren = source.ChildNodes;
                    // An encrypted element must hold exactly one child, and it must be CDATA, the
                    // form SerializeRecursive produces.
                    if (decryptedChildren.Count != 1)
                    {
                      throw new InvalidOperationException(String.Format("At least one child node expected in the decrypted node '{0}' that will contain the tag '{1}'", source.Name, nodeName));
                    }
                    var decryptNode = decryptedChildren[0];
                    if (decryptNode.NodeType != XmlNodeType.CDATA)
                    {
                      throw new InvalidOperationException(String.Format("The child node of the encrypted node '{0}' must be a CDATA node to be decrypted", source.Name));
                    }
                    if (!String.IsNullOrEmpty(password))
                    {
                      // CloneNode(false) copies the element and its attributes without children.
                      // Assigning the decrypted text as InnerXml gives a node that SelectNodes can
                      // search.
                      valueNode = (XmlNode) source.CloneNode(false);
                      valueNode.InnerXml = StringCrypt.Decrypt(decryptNode.Value, password);
                    }
                    else
                    {
                      // Without a password the content is not decrypted. The encrypted text goes
                      // into the entity's EncryptedValuePropertyName property, and property
                      // reading stops for this pass.
                      processNode = false;
                      setPropertyValue(result, decryptNode.Value);
                    }
                  }
                  if (processNode)
                  {
                    // SelectNodes with a plain name matches only direct child elements of that
                    // name. Exactly one is required: zero or two throw.
                    var childList = valueNode.SelectNodes(nodeName);
                    if (childList.Count != 1)
                    {
                      throw new InvalidOperationException(String.Format("Only one child node expected inside node '{0}' that will contain the tag '{1}'", valueNode.Name, nodeName));
                    }
                    var contentNode = childList[0];
                    // Zero children means the value was null or empty when written, so the
                    // property keeps the value new T() gave it.
                    if (contentNode.ChildNodes.Count > 1)
                    {
                      throw new InvalidOperationException(String.Format("Only zero or one child node expected inside node '{0}' CDATA field", nodeName));
                    }
                    if (contentNode.ChildNodes.Count > 0)
                    {
                      contentNode = contentNode.ChildNodes[0];
                      if (contentNode.NodeType != XmlNodeType.CDATA)
                      {
                        throw new InvalidOperationException(String.Format("The child node of node '{0}' must be a CDATA node to be decrypted", nodeName));
                      }
                      // Byte arrays decode straight from Base64. Other types go through
                      // BinaryFormatter with a binder built for the declared property type, and an
                      // empty Base64 payload leaves the property unset.
                      if (prop.PropertyType == typeof(Byte[]))
                      {
                        prop.SetValue(result, Convert.FromBase64String(contentNode.Value), null);
                      }
                      else
                      {
                        object val = null;
                        var bytes = Convert.FromBase64String(contentNode.Value);
                        if (bytes.Length > 0)
                        {
                          using (var memStr = new MemoryStream(bytes))
                          {
                            var binaryFormatter = new BinaryFormatter();
                            binaryFormatter.Binder = new ReflectionSerializer<T>.DeclaredTypeBinder(prop.PropertyType);
                            val = binaryFormatter.Deserialize(memStr);
                          }
                        }
                        if (val != null)
                        {
                          prop.SetValue(result, val, null);
                        }
                      }
                    }
                  }
                }
            }
            #endregion

            #region Node (3nd priority)
            attributes = getMemberAttributes(prop, typeof (SerializeToNodeAttribute), false);
            if (attributes.Length > 0)
              {
              var attr = (SerializeToNodeAttribute) attributes[0];
              var nodeName = String.IsNullOrEmpty(attr.Name) ? prop.Name : attr.Name;
                if ((attr.Format & this.Format) == this.Format)
                {
                  var propertyType = prop.PropertyType;
                  
                  if (attr.ReferenceOnly)
                  {
                    // A missing or repeated reference element is skipped silently. Only exactly
                    // one match is read.
                    var childList = source.SelectNodes(nodeName);
                    if (childList.Count == 1)
                    {
                      var child = childList[0];
                      // The declared property type itself, without unwrapping generics, must carry
                      // exactly one ReferentialPropertyAttribute.
                      var refPropAttributes = getTypeAttributes(propertyType, typeof(ReferentialPropertyAttribute), false);
                      if (refPropAttributes.Length != 1)
                      {
                        throw new InvalidOperationException(String.Format("The property type {0} must have one {1}", propertyType.Name, typeof(ReferentialPropertyAttribute).Name));
                      }
                      var referentialProperty = (ReferentialPropertyAttribute)refPropAttributes[0];
                      if (child.Attributes.GetNamedItem(referentialProperty.Name) == null)
                      {
                        throw new InvalidOperationException(String.Format("The node {0} must have a attribute {1}", child.Name, referentialProperty.Name));
                      }
                      var refProperty = propertyType.GetProperty(referentialProperty.Name);
                      if (refProperty == null)
                      {
                        throw new InvalidOperationException(String.Format("The property {0} does not exist in type {1}", referentialProperty.Name, propertyType.Name));
                      }
                      // The referenced object is a new instance of the property type with only its
                      // key property set. The key's type must be one setPropertyValue can parse.
                      var entity = Activator.CreateInstance(propertyType);
                      setPropertyValue(entity, refProperty, child.Attributes[referentialProperty.Name].Value);
                      prop.SetValue(result, entity, null);                      
                    }
                  }
                  else
                  {
                    if (attr.SimpleStringOnly)
                    {
                      // Same decryption pattern as the CDATA pass: decrypt into a shallow clone
                      // when a password is present, otherwise store the encrypted text and skip.
                      var processNode = true;
                      var childList = source.ChildNodes;
                      var valueNode = (XmlNode) source;
                      if (isDecrypted)
                      {
                        if (childList.Count != 1)
                        {
                          throw new InvalidOperationException(String.Format("One child node expected inside node '{0}' that will contain the tag '{1}'", source.Name, nodeName));
                        }
                        var decryptNode = childList[0];
                        if (decryptNode.NodeType != XmlNodeType.CDATA)
                        {
                          throw new InvalidOperationException(String.Format("The child node of node '{0}' must be a CDATA node to be decrypted", source.Name));
                        }
                        if (!String.IsNullOrEmpty(password))
                        {
                          valueNode = (XmlNode)source.CloneNode(false);
                          valueNode.InnerXml = StringCrypt.Decrypt(decryptNode.Value, password);
                        }
                        else
                        {
                          processNode = false;
                          setPropertyValue(result, decryptNode.Value);
                        }
                      }
                      if (processNode)
                      {                    
                        // Exactly one element named nodeName must exist in the (possibly
                        // decrypted) node. Its InnerText is parsed by the property's type in
                        // setPropertyValue.
                        childList = valueNode.SelectNodes(nodeName);
                        if (childList.Count != 1)
                        {
                          throw new InvalidOperationException(String.Format("One child node expected inside node '{0}' that will contain the tag '{1}'", valueNode.Name, nodeName));
                        }
                        setPropertyValue(result, prop, childList[0].InnerText);
                      }
                    }
                    else
                    {
                      Type classType;
                      if (propertyType.IsGenericType)
                      {
                        classType = propertyType.GetGenericArguments()[0];
                      }
                      else
                      {
                        classType = propertyType;
                      }
                      attributes = getTypeAttributes(classType,typeof (SerializeClassToNodeAttribute), false);

                      if (attributes.Length > 0)
                      {
                        var classAttr = (SerializeClassToNodeAttribute) attributes[0];
                        var genericType = typeof (ReflectionSerializerCached<>).MakeGenericType(classType);
                        // The nested serializer is kept as object. deserializeRecursive is
                        // private, so it is reached below through reflection with NonPublic |
                        // Instance binding.
                        var serializer = Activator.CreateInstance(genericType, this.Format, this.UseEncryption);                        
                        if (propertyType.IsGenericType)
                        {
                          // The list is taken from the new result, so T's constructor must create
                          // it. A null list fails the IList test and throws, and read items are
                          // appended to whatever the constructor put there.
                          var propVal = prop.GetValue(result, null);
                          if (!(propVal is System.Collections.IList))
                          {
                            throw new InvalidOperationException("Cannot recognize property value class as a list");
                          }
                          var objlist = (System.Collections.IList)propVal;
                          if (objlist == null)
                            throw new ArgumentNullException(String.Format("Property {0}.{1} is null.", prop.Name, propertyType.Name));
                          var processNode = true;
                          var valueNode = (XmlNode)source;
                          if (isDecrypted)
                          {
                            if (source.ChildNodes.Count != 1)
                            {
                              throw new InvalidOperationException(String.Format("One child node expected inside node '{0}' that will contain the tag '{1}'", source.Name, nodeName));
                            }

                            // Unlike the CDATA and text passes, this branch does not check that
                            // the single child is CDATA before decrypting its Value.
                            var decryptNode = source.ChildNodes[0];
                            if (!String.IsNullOrEmpty(password))
                            {
                              valueNode = (XmlNode)source.CloneNode(false);
                              valueNode.InnerXml = StringCrypt.Decrypt(decryptNode.Value, password);
                            }
                            else
                            {
                              processNode = false;
                              setPropertyValue(result, decryptNode.Value);
                            }
                          }
                          if (processNode)
                          {
                            //here deserialize recurs
                            var childList = valueNode.SelectNodes(nodeName);
                            // Exactly one wrapper element is required. An empty list still has
                            // one, because SerializeRecursive writes an empty wrapper.
                            if (childList.Count != 1)
                            {
                              throw new InvalidOperationException(String.Format("One (and only one) child node expected inside node '{0}' that will contain the tag '{1}'", source.Name, nodeName));
                            }
                            // Items are matched by the nested class attribute's Name, or the class
                            // name, the same name the nested serializer gives them when writing.
                            // Children with other names are ignored.
                            var collectionNodes = childList[0].SelectNodes(String.IsNullOrEmpty(classAttr.Name) ? classType.Name : classAttr.Name);
                            if (collectionNodes.Count > 0)
                            {
                               foreach (XmlNode collectionNode in collectionNodes)
                               {
                                  // Invokes the nested serializer's private deserializeRecursive
                                  // with the same document and password, isRoot false, and this
                                  // property's isEntityEncrypted as the item's isDecrypted.
                                  var objToAdd = ((IReflectionSerializer)serializer).GetType().GetMethod(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(serializer, new object[] { xml, collectionNode, password, false, isEntityEncrypted });
                                  // When set, the item's property with that name is pointed back
                                  // at the parent before the item joins the list.
                                  if (!String.IsNullOrEmpty(attr.BackReferencePropertyName))
                                  {
                                    setPropertyFromEntity(result, objToAdd, attr.BackReferencePropertyName);
                                  }
                                  objlist.Add(objToAdd);
                               }
                            }
                          }
                        }
                        else
                        {
                          var processNode = true;
                          var valueNode = (XmlNode)source;
                          if (isDecrypted)
                          {
                            if (source.ChildNodes.Count != 1)
                            {
                              throw new InvalidOperationException(String.Format("One child node expected inside node '{0}' that will contain the tag '{1}'", source.Name, nodeName));
                            }

                            var decryptNode = source.ChildNodes[0];
                            if (!String.IsNullOrEmpty(password))
                            {
                              valueNode = (XmlNode)source.CloneNode(false);
                              valueNode.InnerXml = StringCrypt.Decrypt(decryptNode.Value, password);
                            }
                            else
                            {
                              processNode = false;
                              setPropertyValue(result, decryptNode.Value);
                            }
                          }
                          if (processNode)
                          {
                            var childList = valueNode.SelectNodes(nodeName);
                            // Optional with no matching element leaves the property unset.
                            // Otherwise exactly one element is required. Example: Optional and 0
                            // elements skips; not Optional and 0 elements throws; 2 elements
                            // throws either way.
                            if (!attr.Optional || childList.Count > 0)
                            {
                              if (childList.Count != 1)
                              {
                                throw new InvalidOperationException(String.Format("Only one child node expected inside node '{0}' that will contain the tag '{1}'", source.Name, nodeName));
                              }
                              var objNode = childList[0];
                              // The nested object is read with the parent's password and this
                              // property's encryption flag, then optionally linked back to the
                              // parent and assigned.
                              var objToSet = ((IReflectionSerializer)serializer).GetType().GetMethod(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(serializer, new object[] { xml, objNode, password, false, isEntityEncrypted });
                              if (!String.IsNullOrEmpty(attr.BackReferencePropertyName))
                              {
                                setPropertyFromEntity(result, objToSet, attr.BackReferencePropertyName);
                              }
                              prop.SetValue(result, objToSet, null);
                            }
                          }
                        }
                      }
                        else
                        {
                          throw new InvalidOperationException(String.Format("The property {0} must have a {1} attribute", prop.Name, classType.Name));
                      }
                    }
                  }
              }
            }
            #endregion
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Parses text into a property by its type's simple name, compared in lower case.
    /// Nullable&lt;X&gt; is handled as X, and any other generic type throws. Example: for an int?
    /// property, "" and "abc" both give null; for an int property "abc" throws. Culture-sensitive
    /// parsers use the current culture, which Deserialize sets to invariant.
    /// </summary>
    private void setPropertyValue(Object obj, PropertyInfo prop, string valueNode)
    {
      var type = prop.PropertyType.Name;
      var isNullableType = false;
      if (prop.PropertyType.IsGenericType)
      {
        if (prop.PropertyType.GetGenericTypeDefinition() != typeof(Nullable<>))
        {
          throw new InvalidOperationException(String.Format("The property {0} can only be a Nullable<> generic type in the specialization of something", prop.Name));
        }
        type = prop.PropertyType.GetGenericArguments()[0].Name;
        isNullableType = true;
      }
      // a null value is written as an empty string
      if (isNullableType && String.IsNullOrEmpty(valueNode))
      {
        prop.SetValue(obj, null, null);
        return;
      }
      // Cases match on the simple type name only, so a type with one of these names in another
      // namespace takes the same branch.
      switch (type.ToLowerInvariant())
      {
        case "boolean":
          // Boolean.Parse accepts "True" or "False" in any letter case and throws otherwise, even
          // for a nullable property.
          prop.SetValue(obj, Boolean.Parse(valueNode), null);
          break;
        case "datetime":
          DateTime tmpDate;
          // Only DateTime and Int32 fall back to null on bad input for Nullable properties. The
          // other parsers throw their own exceptions.
          if (DateTime.TryParse(valueNode, out tmpDate))
          {
            prop.SetValue(obj, tmpDate, null);
          }
          else
          {
            if (!isNullableType)
              throw new InvalidOperationException(String.Format("Cannot convert {0} into type {1} in property {2}", valueNode, type, prop.Name));
            prop.SetValue(obj, null, null);
          }
          break;
        case "guid":
          // The Guid constructor throws FormatException on text it cannot parse.
          prop.SetValue(obj, new Guid(valueNode), null);
          break;
        case "int32":
          int tmpInt;
          if (Int32.TryParse(valueNode, out tmpInt))
          {
            prop.SetValue(obj, tmpInt, null);
          }
          else
          {
            if (!isNullableType)
              throw new InvalidOperationException(String.Format("Cannot convert {0} into type {1} in property {2}", valueNode, type, prop.Name));
            prop.SetValue(obj, null, null);
          }
          break;
        case "int64":
          prop.SetValue(obj, Int64.Parse(valueNode), null);
          break;
        case "decimal":
          prop.SetValue(obj, Decimal.Parse(valueNode), null);
          break;
        case "string":
          prop.SetValue(obj, valueNode, null);
          break;
        case "person":
          var person = new Person();
          // The text is handed to Person.FromString on a new Person, and that object is assigned.
          person.FromString(valueNode);
          prop.SetValue(obj, person, null);
          break;
        case "sgheval":
          // The raw text is assigned as it is, with no parsing.
          prop.SetValue(obj, valueNode, null);
          break;
        case "testtasktype":
          // Enum.Parse accepts the member names SerializeRecursive writes through ToString, and
          // numeric strings. It is case-sensitive here and throws on unknown names.
          var testTaskType = (TestTaskType)Enum.Parse(typeof(TestTaskType), valueNode);
          prop.SetValue(obj, testTaskType, null);
          break;
        case "testanswertype":
          var testAnswerType = (TestAnswerType)Enum.Parse(typeof(TestAnswerType), valueNode);
          prop.SetValue(obj, testAnswerType, null);
          break;
        case "testtype":
          var testType = (TestType)Enum.Parse(typeof(TestType), valueNode);
          prop.SetValue(obj, testType, null);
          break;
        case "masktype":
          var maskType = (MaskType)Enum.Parse(typeof(MaskType), valueNode);
          prop.SetValue(obj, maskType, null);
          break;
        case "gadgettype":
          var gadgetType = (GadgetType)Enum.Parse(typeof(GadgetType), valueNode);
          prop.SetValue(obj, gadgetType, null);
          break;
        case "resourcetype":
          var resourceType = (ResourceType)Enum.Parse(typeof(ResourceType), valueNode);
          prop.SetValue(obj, resourceType, null);
          break;
        case "testsetdeliverystate":
          var testSetDeliveryState = (TestSetDeliveryState)Enum.Parse(typeof(TestSetDeliveryState), valueNode);
          prop.SetValue(obj, testSetDeliveryState, null);
          break;
        case "mediaresourcetype":
          var mediaResourceType = (MediaResourceType)Enum.Parse(typeof(MediaResourceType), valueNode);
          prop.SetValue(obj, mediaResourceType, null);
          break;
        case "mediaresourceformat":
          var mediaResourceFormat = (MediaResourceFormat)Enum.Parse(typeof(MediaResourceFormat), valueNode);
          prop.SetValue(obj, mediaResourceFormat, null);
          break;
        case "timespan":
          // TimeSpan.Parse reads the form TimeSpan.ToString writes, such as "01:30:00", and throws
          // on text it cannot read.
          var newValue = TimeSpan.Parse(valueNode);
          prop.SetValue(obj, newValue, null);
          break;
        default:
          // Types with no case here cannot be read from XML attributes, simple text nodes or
          // reference keys.
          throw new InvalidOperationException(String.Format("Cannot convert node into type {0}", type));
      }
    }

    /// <summary>
    /// Keeps encrypted text that could not be decrypted for lack of a password: it is stored in the
    /// property named by the class attribute's EncryptedValuePropertyName, which must accept a
    /// string. A missing attribute, an empty name or a missing property each throw.
    /// </summary>
    private void setPropertyValue(T result, string valueNode)
    {
        var entityType = result.GetType();
        var attributes = getTypeAttributes(entityType, typeof(SerializeClassToNodeAttribute), false);
        if (attributes.Length > 0)
        {
            var attrClass = (SerializeClassToNodeAttribute)attributes[0];
            if (String.IsNullOrEmpty(attrClass.EncryptedValuePropertyName))
                throw new InvalidOperationException(String.Format("The entity '{0}' must have a EncryptedValuePropertyName configured in its SerializeClassToNodeAttribute"
                , entityType.Name));
            foreach (PropertyInfo passwordProp in entityType.GetProperties())
            {
                if (passwordProp.Name.Equals(attrClass.EncryptedValuePropertyName))
                {
                    passwordProp.SetValue(result, valueNode, null);
                    return;
                }
            }   
            throw new InvalidOperationException(String.Format("The property {0} does not exist in the type {1}"
                , attrClass.EncryptedValuePropertyName, entityType.Name));
        }
        throw new InvalidOperationException(String.Format("The entity '{1}' must have a {0} configured in order to decrypt the entity"
            , typeof(SerializeClassToNodeAttribute).Name, entityType.Name));
    }


    /// <summary>
    /// Sets the child's back-reference property to the parent. Its declared type must equal the
    /// parent's runtime type exactly. Example: a property typed as a base class of T is rejected
    /// even though the assignment would fit.
    /// </summary>
    private void setPropertyFromEntity(T result, Object entity, string backReferencePropertyName)
    {
      var resultType = result.GetType();
      var entityType = entity.GetType();
      var backReferenceProperty = entityType.GetProperty(backReferencePropertyName);
      if (backReferenceProperty == null)
        throw new InvalidOperationException(String.Format("The property {0} does not exist in the type {1}", backReferencePropertyName, entityType.Name));
      if (backReferenceProperty.PropertyType != resultType)
        throw new InvalidOperationException(String.Format("The property {0} of type {1} does not exist in the type {2}", backReferencePropertyName, backReferenceProperty.PropertyType.Name, resultType.Name));
      backReferenceProperty.SetValue(entity, result, null);
    }
    #endregion
  }
}
