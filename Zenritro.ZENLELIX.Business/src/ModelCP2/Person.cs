/*
 * Stores a person's last name, first name, login and password in plain properties backed by
 * private fields. ToString writes "LastName FirstName", and FromString splits a string in that
 * same order back into the two names.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
	public class Person : PersistentObject
	{
		public string LastName
		{
			get
			{
				return lastName;
			}
			set
			{
				lastName = value;
			}
		}

		public string FirstName
		{
			get
			{
				return firstName;
			}
			set
			{
				firstName = value;
			}
		}

		public string Login
		{
			get
			{
				return login;
			}
			set
			{
				login = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		private string lastName;

		private string firstName;

		private string login;

		private string password;

		public override string ToString()
		{
			return StringHelper.Format("{0} {1}", new object[] { LastName, FirstName }).Trim();
		}


        /// <summary>
        /// Reverses ToString: the first space-separated word becomes LastName and the rest, joined
        /// again with single spaces, becomes FirstName, so "A B C" gives A and "B C". Null throws
        /// ArgumentNullException, and a string without a space throws InvalidOperationException.
        /// </summary>
        public void FromString(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            var names = value.Split(new[] { ' ' });
            // A leading space still passes this check and leaves LastName empty: " B" splits into
            // "" and "B".
            if (names.Length < 2)
            {
                throw new InvalidOperationException("There must be Name and Surname in the string!");
            }
            LastName = names[0];
            var firstName = new System.Text.StringBuilder();
            for (var i = 1; i < names.Length; i++)
            {
                // The separator is added only after something has been written, so empty pieces
                // from repeated spaces disappear: "A  B" splits into A, "" and B, which gives
                // FirstName "B".
                if (firstName.Length > 0)
                {
                    firstName.Append(" ");
                }
                firstName.Append(names[i]);
            }
            FirstName = firstName.ToString();
        }
	}
}
