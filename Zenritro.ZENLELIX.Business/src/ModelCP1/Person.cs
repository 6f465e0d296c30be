/*
 * Holds a person's name, login and password as plain properties, and converts the name to and from
 * a single space-separated string.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP1 {
	public class Person : PersistentObject {
		private string lastName;
		private string firstName;
		private string login;
		private string password;
		public string LastName {
			get { return this.lastName; }
			set { this.lastName = value; }
		}
		public string FirstName {
			get { return this.firstName; }
			set { this.firstName = value; }
		}
		public string Login {
			get { return this.login; }
			set { this.login = value; }
		}
		public string Password {
			get { return this.password; }
			set { this.password = value; }
		}
		public override string ToString() {
			return StringHelper.Format(qd.a("Person.cs_5", 24256499), LastName, FirstName).Trim();
		}
		/// <summary>
		/// Takes the first space-separated word as LastName and joins every remaining word into
		/// FirstName, so "Doe John Paul" gives LastName "Doe" and a FirstName combining "John" and
		/// "Paul"; null input or a single word throws.
		/// </summary>
		public void FromString(string value) {
			if (value == null)
				throw new System.ArgumentNullException(qd.a("Person.cs_1", 24255809));
			string[] parts = value.Split(' ');
			if (parts.Length < 2)
				throw new System.InvalidOperationException(qd.a("Person.cs_2", 24256500));
			LastName = parts[0];
			System.Text.StringBuilder firstName = new System.Text.StringBuilder();
			for(int i = 1; i < parts.Length; i ++) {
				if (firstName.Length > 0)
					firstName.Append(qd.a("Person.cs_3", 25563911));
				firstName.Append(parts[i]);
			}
			FirstName = firstName.ToString();
		}
	}
}
