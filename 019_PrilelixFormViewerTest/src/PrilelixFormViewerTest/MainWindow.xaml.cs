/*
 * Runs a hidden window that serves commands from a parent process over a named pipe and forwards
 * them to one FormDocker instance. A 100 ms timer opens the pipe, waits for one client, reads a
 * '|'-separated command and picks a handler by its field count. Zoom and refresh go through
 * RunIfNotBusyAsync on dc, so they are dropped while dc's semaphore is held. Opening, saving and
 * printing go through RunWhenIdleAsync on un-awaited Task.Run calls, so they queue in turn after
 * the pipe is closed. CREATE_DELTA and IS_COMPATABLE reply on the same pipe before it closes.
 */
using System.Windows;
using System.IO.Compression;

using System;
using System.IO.Pipes;
using System.Threading;
using System.IO;
using Microsoft.Win32;

using PrilelixFormViewer.Common;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Threading;
using PrilelixFormViewer.Common.Extensions;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Interop;

namespace PrilelixFormViewerTest
{
	/// <summary>
	/// Pipe commands pass OPEN_DOCK to FormDocker, while OpenResult_Click passes OPEN_SHOW.
	/// </summary>
	public enum OpenType
	{
		OPEN_SHOW = 0,
		OPEN_PRINT = 1,
		OPEN_SAVEPDF = 2,
		OPEN_DOCK = 3
	}

	public partial class MainWindow : Window
	{


		/// <summary>
		/// Shared target of every command and also the key of its semaphore in SyncExtensions, so a
		/// replacement instance gets a fresh, free semaphore.
		/// </summary>
		FormDocker dc = new FormDocker();
		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the blocking pipe calls
		/// below never hold up the UI thread.
		/// </summary>
		System.Timers.Timer formCheckTimer;

		public MainWindow()
		{
			formCheckTimer = new System.Timers.Timer();
			formCheckTimer.Elapsed += OnTimedEvent;
			formCheckTimer.Interval = 100;
			formCheckTimer.Enabled = true;

			InitializeComponent();

			// The window stays hidden and off the taskbar, and Window_Closing keeps it that way,
			// so the pipe loop runs unseen.
			this.ShowInTaskbar = false;
			this.Visibility = Visibility.Hidden;

		}


		private async void OnTimedEvent(Object source, ElapsedEventArgs e)
		{
			// The timer is stopped for the whole cycle, so ticks cannot pile up while
			// WaitForConnection blocks, and it is restarted at the end.
			formCheckTimer.Enabled = false;
			// Until an open command sets bIsRaldaVoMode, each cycle closes the current form before
			// it waits for a client.
			if (!dc.bIsRaldaVoMode)
			{
				dc.CloseForm();
			}
			NamedPipeServerStream namedPipeServer = null;
			try
			{
				// With parent id 1234 the name is "FormDocker1234", and with no startup argument
				// it is just "FormDocker".
				string ID = "FormDocker" + ((App)Application.Current).ParentProcessId;

				namedPipeServer = new NamedPipeServerStream(ID, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);

				StreamReader reader = new StreamReader(namedPipeServer);
				namedPipeServer.WaitForConnection();
				StreamWriter writer = new StreamWriter(namedPipeServer);
				namedPipeServer.WaitForPipeDrain();
				// ReadLine returns null if the client closes without writing, and then no command
				// runs.
				String fileData = reader.ReadLine();
				// Later lines are appended with no separator but with CRLF after each: "A|B" then
				// "C" gives "A|BC\r\n".
				while (reader.Peek() > 0) { fileData += reader.ReadLine() + "\r\n"; }
				if (fileData != null)
				{
					// "PRINTDC|out.pdf" splits into 2 fields and goes to the two-field group. Text
					// with no '|' gives 1 field.
					string[] tmp = fileData.Split('|');
					Console.WriteLine(DateTime.Now.ToString() + " : " + tmp[0]);
					if (tmp.Length == 1)
					{
						if (tmp[0] == "DOCKER_ZOOM_IN")
						{
							// The awaited result is ignored, so a zoom that meets a held semaphore
							// is simply skipped.
							await dc.RunIfNotBusyAsync(() =>
							{
								Console.WriteLine(DateTime.Now + " : RunIfNotBusyAsync ZoomPluse");
								dc.ZoomPluse();
								return Task.CompletedTask;
							});
						}
						else if (tmp[0] == "DOCKER_ZOOM_OUT")
						{
							await dc.RunIfNotBusyAsync(() =>
							{
								Console.WriteLine(DateTime.Now + " : RunIfNotBusyAsync ZoomMinus");
								dc.ZoomMinus();
								return Task.CompletedTask;
							});
						}
						else if (tmp[0] == "DOCKER_ZOOM_100")
						{
							await dc.RunIfNotBusyAsync(() =>
							{
								Console.WriteLine(DateTime.Now + " : RunIfNotBusyAsync ZoomTo100Percent");
								dc.ZoomTo100Percent();
								return Task.CompletedTask;
							});
						}
						else if (tmp[0] == "DOCKER_ZOOM_TO_WIDTH")
						{
							await dc.RunIfNotBusyAsync(() =>
							{
								Console.WriteLine(DateTime.Now + " : RunIfNotBusyAsync ZoomTo100Percent");
								dc.ZoomToDbWidth();
								return Task.CompletedTask;
							});
						}
						else if (tmp[0] == "DISCONNECT_SCREEN")
						{
							// Not awaited, so the pipe closes at once while RunWhenIdleAsync waits
							// its turn on dc's semaphore.
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync CloseFormDocker");
									dc.CloseFormDocker();
									return Task.CompletedTask;
								});
							});
						}
						else if (tmp[0] == "KILL_APP")
						{
							Environment.Exit(0);
						}
						else if (tmp[0] == "PRINT_FILE")
						{
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync Print");
									dc.Print();
									return Task.CompletedTask;
								});
							});
						}
					}
					else if (tmp.Length == 2)
					{
						if (tmp[0] == "PRINTDC")
						{
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync SavePDF");
									dc.SavePDF(tmp[1]);
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync SavePDF Done");
									return Task.CompletedTask;
								});

							});
						}
						else if (tmp[0] == "CREATE_DELTA")
						{
							// Runs at once on this thread, outside the semaphore, and does not
							// read the second field. The result goes back to the client on the
							// same pipe.
							string prtCnt = dc.CreateDelta();
							writer.Write(prtCnt);
							writer.Flush();
							namedPipeServer.WaitForPipeDrain();
						}
						else if (tmp[0] == "CREATE_PDBXML")
						{
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync SaveToPrilelixXml");
									dc.SaveToPrilelixXml(tmp[1]);
									return Task.CompletedTask;
								});

							});

						}
						else if (tmp[0] == "IS_COMPATABLE")
						{
							// The reply is "1\r\n" or "0\r\n", and WaitForPipeDrain blocks until
							// the client has read it.
							if (dc.CheckIfFileIsCompatable(tmp[1]))
							{
								writer.Write("1" + "\r\n");
							}
							else
							{
								writer.Write("0" + "\r\n");
							}
							writer.Flush();
							namedPipeServer.WaitForPipeDrain();
						}
						else if (tmp[0] == "Refresh_Form")
						{
							Task.Run(async () =>
							{
								await dc.RunIfNotBusyAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunIfNotBusyAsync RefreshForm");
									// A non-numeric handle makes Convert.ToInt32 throw inside the
									// action, and RunIfNotBusyAsync catches it and writes it to
									// Trace.
									dc.RefreshForm(OpenType.OPEN_DOCK, new IntPtr(Convert.ToInt32(tmp[1])), IntPtr.Zero);
									return Task.CompletedTask;
								});

							});
						}
						else
						{
							// Any other two-field command is read as "handle|path". A bad handle
							// throws inside the action, and RunWhenIdleAsync traces it and returns
							// false.
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync OpenForm");
									dc.bIsRaldaVoMode = true;
									dc.OpenForm(OpenType.OPEN_DOCK, new IntPtr(Convert.ToInt32(tmp[0])), tmp[1]);
									return Task.CompletedTask;
								});

							});
						}
					}
					else if (tmp.Length == 3)
					{
						if (tmp[0] == "OPEN_DELTA")
						{
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync OpenDelta");
									dc.bIsRaldaVoMode = true;
									dc.OpenDelta(new IntPtr(Convert.ToInt32(tmp[1])), tmp[2]);
									return Task.CompletedTask;
								});
							});
							// Logged as soon as the task is queued, not when OpenDelta has
							// finished.
							Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync OpenDelta Done");
						}
						else if (tmp[0] == "OPEN_DELTA_PDF")
						{
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync OpenDeltaPdf");
									dc.bIsRaldaVoMode = true;
									dc.OpenDelta(IntPtr.Zero, tmp[1]);
									// Trim removes surrounding whitespace, including any CRLF the
									// read loop added after the last line.
									String pdfFile = tmp[2].Trim();
									dc.SavePDF(pdfFile);
									return Task.CompletedTask;
								});
							});
							Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync OpenDeltaPdf Done");
						}
						else
						{
							Task.Run(async () =>
							{
								await dc.RunWhenIdleAsync(() =>
								{
									Console.WriteLine(DateTime.Now + " : RunWhenIdleAsync OpenForm");
									dc.bIsRaldaVoMode = true;
									// Expects "handle|handle|path", where the first two fields are
									// parsed as 32-bit integers.
									dc.OpenForm(OpenType.OPEN_DOCK, new IntPtr(Convert.ToInt32(tmp[0])), new IntPtr(Convert.ToInt32(tmp[1])), tmp[2]);
									return Task.CompletedTask;
								});
							});
						}
					}
				}
				namedPipeServer.Close();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
			finally
			{
				// Disposal in finally frees the pipe name even if a step throws, so the next cycle
				// can create the server again.
				if (namedPipeServer != null)
				{
					namedPipeServer.Dispose();
				}
			}
			// Starts the next cycle, which opens a new pipe instance and waits for another client.
			formCheckTimer.Enabled = true;


		}

		/// <summary>
		/// Drops the current instance and opens a fixed local file in OPEN_SHOW mode with no host
		/// handle.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			dc.CloseForm();
			dc = new FormDocker();
			dc.OpenForm(OpenType.OPEN_SHOW, new IntPtr(0), @"C:\Users\jdoe\Source\Repos\PrilelixFormViewerTest\DataFile006.csv");
		}

		private void OpenResult_Click(object sender, RoutedEventArgs e)
		{
			OpenResult(OpenType.OPEN_SHOW);
		}

		private void OpenResult(OpenType type)
		{
			OpenFileDialog option = new OpenFileDialog();

			if (option.ShowDialog() == true)
			{
				dc.CloseForm();
				dc = new FormDocker();
				dc.OpenForm(type, IntPtr.Zero, option.FileName);
			}
		}

		/// <summary>
		/// The button handlers call dc directly without its semaphore, so they are not ordered with
		/// pipe commands.
		/// </summary>
		private void PrintResult_Click(object sender, RoutedEventArgs e)
		{
			dc.Print();
		}

		private void PdfResult_Click(object sender, RoutedEventArgs e)
		{
			dc.SavePDF();
		}

		private void PrilelixXmlResult_Click(object sender, RoutedEventArgs e)
		{
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			this.Visibility = Visibility.Hidden;
		}

		private void Zoom100P_Click(object sender, RoutedEventArgs e)
		{
			dc.ZoomTo100Percent();
		}

		private void ZoomPlus_Click(object sender, RoutedEventArgs e)
		{
			dc.ZoomPluse();
		}
		private void ZoomMinus_Click(object sender, RoutedEventArgs e)
		{
			dc.ZoomMinus();
		}

		private void ZoomToWidth_Click(object sender, RoutedEventArgs e)
		{
			dc.ZoomToDbWidth();
		}

		private void Refresh_Click(object sender, RoutedEventArgs e)
		{
			dc.RefreshForm(OpenType.OPEN_DOCK);
		}
	}
}
