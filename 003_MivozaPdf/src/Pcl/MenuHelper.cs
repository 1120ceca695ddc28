using System;
using System.IO;

namespace Mivoza.Pdf.Pcl
{
	internal class MenuHelper
	{

		private EmulatorEventArgs engine;

		public MenuHelper (bool encrypt, byte[] iv, byte[] key)
		{
			this.engine = new EmulatorEventArgs ();
			this.engine.ReplaceEditor(encrypt, key, iv);

			if (encrypt) {
				UpdateProject (key, 0, key.Length);
			}
		}

		internal byte[] UpdateProject (byte[] input)
		{
			return UpdateProject (input, 0, input.Length);
		}

		/// <summary>
		/// Returns null when the engine reports no output for this block, and the engine is then
		/// given a null output buffer.
		/// </summary>
		internal byte[] UpdateProject (byte[] input, int offset, int count)
		{
			int outputLength = this.engine.UncheckDisk (count);
			byte[] output = null;
			if (outputLength > 0) {
				output = new byte[outputLength];
			}
			this.engine.BuildResource (input, offset, count, output, 0);
			return output;
		}

		/// <summary>
		/// Finishes the engine and returns only the bytes it wrote, e.g. a 16-byte buffer with 5
		/// written yields a 5-byte array.
		/// </summary>
		internal byte[] ToggleControl ()
		{
			int size = engine.LoadPane (0);
			byte[] buffer = new byte[size];
			int written = 0;
			written = engine.CleanSymbol (buffer, 0);
			if (written != buffer.Length) {
				byte[] result = new byte[written];
				Array.Copy (buffer, 0, result, 0, written);
				return result;
			}
			return buffer;
		}

		/// <summary>
		/// Runs the whole input in one step, then appends the final block. Any exception from the
		/// final step is ignored, so the result holds only the bytes from the first step.
		/// </summary>
		internal byte[] InsertServer (byte[] input)
		{
			using (MemoryStream stream = new MemoryStream ()) {
				byte[] result = UpdateProject (input, 0, input.Length);
				if (result != null && result.Length > 0) {
					stream.Write (result, 0, result.Length);
				}

				try {
					byte[] final = ToggleControl ();
					stream.Write (final, 0, final.Length);
				} catch {
				}

				return stream.ToArray ();
			}
		}


	}
}
