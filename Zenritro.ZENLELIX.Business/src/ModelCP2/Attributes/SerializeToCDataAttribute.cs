using System;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Attributes
{
	/// <summary>
	/// Tells the serializer that a property should be serialized in a cdata element.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class SerializeToCDataAttribute : Attribute
	{
		public SerializeToCDataAttribute(ReflectionSerializationFormat format)
		{
			this.Format = format;
			this.Name = String.Empty;
		}

		private ReflectionSerializationFormat format;

		public ReflectionSerializationFormat Format
		{
			get { return this.format; }
			set { this.format = value; }
		}

		private string name;

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
	}
}
