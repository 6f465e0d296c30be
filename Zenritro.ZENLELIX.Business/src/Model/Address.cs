/*
 * Holds a postal address. ToString passes street, number, additional number, zip and city to
 * StringHelper.Format as one line and trims spaces from both ends.
 */
using System;

namespace Zenritro.ZENLELIX.Business.Model
{
    public class Address
    {
        public long Id { get; set; }

        public string Street { get; set; }

        public string Number { get; set; }

        public string AdditionalNo { get; set; }

        public string City { get; set; }

        public string Zip { get; set; }

        public override string ToString()
        {
            return StringHelper.Format("{0} {1} {2}, {3} {4}", new object[] { Street, Number, AdditionalNo, Zip, City }).Trim();
        }
    }
}
