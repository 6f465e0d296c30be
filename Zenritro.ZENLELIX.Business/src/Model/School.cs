/*
 * Plain serializable record of a school's id, name and address; id and name serialize as XML
 * attributes.
 */
namespace Zenritro.ZENLELIX.Business.Model
{
    using System;
	using System.Xml.Serialization;

	[Serializable]
	[XmlInclude(typeof(Address))]
    public class School
    {
        [XmlAttribute]
        public long Id{ get; set;}

        [XmlAttribute]
        public string Name { get; set; }

		public Address Address { get; set; }

        public School()
        {

        }

     

    }
 
}
