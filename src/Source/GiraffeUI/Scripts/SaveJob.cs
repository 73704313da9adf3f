using System;
using System.IO;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace GiraffeUtilities
{
	//Writes data to path/fileName.binary off the main thread,
	//then calls back on the main thread, on a later frame.
	public class SaveJob<T>
	{
		public delegate void Callback();

		public string fileName;
		public string path;
		public T data;

		public void StartWithCallback(Callback callback)
		{
			SynchronizationContext main_thread = SynchronizationContext.Current;
			main_thread.OperationStarted();

			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					Directory.CreateDirectory(path);
					using (FileStream file = File.Create(path + "/" + fileName + ".binary"))
					{
						new BinaryFormatter().Serialize(file, data);
					}
				}
				catch (Exception e)
				{
					//a failed save is only reported, the caller's chain goes on
					Debug.Log("Save failed: " + e.Message);
				}

				main_thread.Post(delegate { callback(); }, null);
				main_thread.OperationCompleted();
			});
		}
	}
}
