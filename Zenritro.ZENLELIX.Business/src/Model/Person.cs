/*
 * Holds a person's identifier, name, address and login data. The text form passes last and first
 * name to StringHelper.Format with a text key, then trims the result.
 */
using System;


using System.Xml.Serialization;

using Zenritro.ZENLELIX.Business.ModelAdapters;



namespace Zenritro.ZENLELIX.Business.Model

{
    public class Person

    {

        public long Id { get; set; }



        public string LastName { get; set; }

        public string FirstName { get; set; }

        

        public Address Address { get; set; }



        public string Login { get; set; }

        public string Password { get; set; }



        public override string ToString()

        {

            return StringHelper.Format(

                "{text 60850100010020100003}",

                LastName,

                FirstName)

                .Trim();

        }

    }

}
