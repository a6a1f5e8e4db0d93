using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace PrilelixFormViewer.Common.Extensions
{
	/// <summary>
	/// Synchonization extension for any object.
	/// </summary>
	public static class SyncExtensions
	{

		/// <summary>
		/// A conditional weak table that maintains a binary semaphore for every referenced object.
		/// When the target of the reference is garbage collected, the semaphore is destroyed.
		/// </summary>
		private static ConditionalWeakTable<object, SemaphoreSlim> _SemaphoreLookup = new ConditionalWeakTable<object, SemaphoreSlim>();

		/// <summary>
		/// Try to run some asynchronous action if there are no other pending requests on the associated binary semaphore.
		/// </summary>
		/// <param name="syncObject">A reference object whose associate synchronization semaphore will be used.</param>
		/// <param name="action">An action to execute within the synchronization semaphore.</param>
		/// <returns><see langword="true"/> if the semaphore was available and the request was granted
		/// or <see langword="false"/> if the request was denied because there was already pending request for the associate synchronization semaphore.</returns>
		/// <exception cref="NullReferenceException">If syncObject is null or action is null.</exception>
		public static async Task<bool> RunIfNotBusyAsync(this object syncObject, Func<Task> action)
		{
			Trace.WriteLine($"RunIfNotBusyAsync: Running action {action.Method} on object {syncObject.GetType()}");
			if (!await syncObject.GetSemaphore().WaitAsync(0)) return false;
			try
			{
				Trace.WriteLine($"RunIfNotBusyAsync: Execute action {action.Method} on object {syncObject.GetType()}");
				await action(); //Do the method
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"RunIfNotBusyAsync: Action {action.Method} on object {syncObject.GetType()} failed: {ex}");
			}
			finally
			{
				syncObject.GetSemaphore().Release();
			}
			return true;
		}

		/// <summary>
		/// Run some asynchronous action within on the binary semaphore associated with an object.
		/// </summary>
		/// <param name="syncObject">A reference object whose associate synchronization semaphore will be used.</param>
		/// <param name="action">An action to execute within the synchronization semaphore.</param>
		/// <returns>If the method was successful</returns>
		/// <exception cref="NullReferenceException">If syncObject is null or action is null.</exception>
		public static async Task<bool> RunWhenIdleAsync(this object syncObject, Func<Task> action)
		{
			Trace.WriteLine($"RunWhenIdleAsync: Running action {action.Method} on object {syncObject.GetType()}");
			try
			{
				await syncObject.GetSemaphore().WaitAsync();
				await action();
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"RunWhenIdleAsync: Action {action.Method} on object {syncObject.GetType()} failed: {ex}");
				return false;
			}
			finally
			{
				syncObject.GetSemaphore().Release();
			}
			return true;
		}

		/// <summary>
		/// Determines if the synchronization semaphore associated with an object is currently active (that is, if any request were made and are currently being performed).
		/// </summary>
		/// <param name="syncObject">A reference object that was used as the target for <see cref="RunIfNotBusyAsync(object, Func{Task})"/> or <see cref="RunWhenIdleAsync(object, Func{Task})"/>.</param>
		/// <returns><see langword="true"/> if the semaphore is active or <see langword="false"/> if the semaphore is idle.</returns>
		public static bool IsRequestPending(this object syncObject)
		{
			bool ret = !syncObject.GetSemaphore().Wait(0);
			Trace.WriteLine($"IsRequestPending: {syncObject.GetType()} is pending? {ret}");
			if (!ret) syncObject.GetSemaphore().Release();
			return ret;
		}

		/// <summary>
		/// Gets the binary semaphore associated the object.
		/// If such a semaphore does not exist, a new one is created.
		/// </summary>
		/// <param name="syncObject">An object that needs virtual synchronization objects.</param>
		/// <returns><see cref="SemaphoreSlim"/> associated with the object.</returns>
		public static SemaphoreSlim GetSemaphore(this object syncObject)
		{
			return _SemaphoreLookup.GetValue(syncObject, _ => new SemaphoreSlim(1, 1));
		}
		
		public static void DisposeSemaphore(this object syncObject)
		{
			_SemaphoreLookup.Remove(syncObject);
		}
	}
}
