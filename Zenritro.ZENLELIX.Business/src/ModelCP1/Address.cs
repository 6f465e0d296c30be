/*
 * Address model whose five text parts are held in plain fields with no checks, so any of them may
 * be null or empty. ToString joins them into a two-line postal form, with street, number and
 * additional number first and then zip and city.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP1
{
    public class Address : PersistentObject
    {
        private string _street;
        private string _number;
        private string _additionalNo;
        private string _city;
        private string _zip;

        public string Street
        {
            get { return _street; }
            set { _street = value; }
        }

        public string Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public string AdditionalNo
        {
            get { return _additionalNo; }
            set { _additionalNo = value; }
        }

        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        public string Zip
        {
            get { return _zip; }
            set { _zip = value; }
        }

        /// <summary>
        /// Creates a textual representation of this object instance.
        /// </summary>
        public override string ToString()
        {
            // With Street "Main", Number "5", AdditionalNo "2", Zip "10000" and City "Town" the
            // result is "Main 5/2\n10000, Town". Trim only strips whitespace at the two outer
            // ends, never around the inner "/" or line break.
            return StringHelper.Format("{0} {1}/{2}\n{3}, {4}", Street, Number, AdditionalNo, Zip, City).Trim();
        }
    }
}
