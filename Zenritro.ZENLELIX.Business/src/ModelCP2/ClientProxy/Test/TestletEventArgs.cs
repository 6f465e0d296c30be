/*
 * Event arguments that carry a single Testlet, which can be replaced after construction through
 * the setter.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test
{
	public class TestletEventArgs : EventArgs
	{
		public TestletEventArgs(Testlet testlet)
		{
			this.Testlet = testlet;
		}

		private Testlet testlet;

		public Testlet Testlet
		{
			get { return this.testlet; }
			set { this.testlet = value; }
		}
	}
}
