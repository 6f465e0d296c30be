using System;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Helpers;

namespace Zenritro.ZENLELIX.Business.Service
{
	#region OpenTaskCodeInfo class

	/// <summary>
	/// Open Task Code Info is a public structure having taskkey.Orig_name,taskkey.test_key and taskkey.taskid.
	/// </summary>
	public class OpenTaskCodeInfo
	{
		private String origName;
		private String testKey;
		private int taskId;
		private Guid? testTaskGuid;

		/// <summary>
		/// Open Task Key - Orig_name
		/// </summary>
		public String OrigName
		{
			get { return origName; }
			set { origName = value; }
		}

		/// <summary>
		/// Open Task Key - Test Key based on file name.
		/// </summary>
		public String TestKey
		{
			get { return testKey; }
			set { testKey = value; }
		}

		/// <summary>
		/// Open Task Key - TaskId
		/// </summary>
		public int TaskId
		{
			get { return taskId; }
			set { taskId = value; }
		}


		/// <summary>
		/// Open Task Key - TestTaskGuid
		/// </summary>
		public Guid? TestTaskGuid
		{
			get { return testTaskGuid; }
			set { testTaskGuid = value; }
		}
	}
	#endregion
}
