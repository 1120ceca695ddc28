using System;

namespace Mivoza.Pdf.Pcl
{
	/// <summary> Pdf.Pcl.ControlFactory </summary>
	internal class ControlFactory
	{
		/// <summary>
		/// Holds the constructor's first argument. CleanSymbol multiplies this by node.
		/// </summary>
		private Byte activeContainer;
		/// <summary>
		/// Holds the constructor's second argument. PrintCondition and BuildResource return the
		/// first two arguments in order.
		/// </summary>
		private Byte node;
		/// <summary>
		/// CleanSymbol subtracts this from the product and wraps modulo 256 in the byte cast, never
		/// throwing. For example, 20 * 13 - 4 = 256 becomes 0.
		/// </summary>
		private Byte pathID;
		private Byte previousAddress;
		private Byte previousReason;
		private Byte lockInstance;
		private Byte addressCount;
		private Byte firstData;



		/// <summary> Get this.PrintCondition() </summary>
		public Byte PrintCondition { get { unchecked { return activeContainer; } } }


		/// <summary> Get this.BuildResource() </summary>
		public Byte BuildResource { get { unchecked { return node; } } }


		/// <summary> Get this.CleanSymbol() </summary>
		public Byte CleanSymbol { get { unchecked { return (Byte)(activeContainer * node - pathID); } } }


		/// <summary> Get this.DisableBitmap() </summary>
		public Byte DisableBitmap { get { unchecked { return pathID; } } }


		/// <summary> Get this.TogglePlugin() </summary>
		public Byte TogglePlugin { get { unchecked { return previousAddress; } } }


		/// <summary> Get this.HideWindow() </summary>
		public Byte HideWindow { get { unchecked { return previousReason; } } }


		/// <summary> Get this.ReduceStub() </summary>
		public Byte ReduceStub { get { unchecked { return lockInstance; } } }


		/// <summary> Get this.UnregisterDevice() </summary>
		public Byte UnregisterDevice { get { unchecked { return addressCount; } } }


		/// <summary> Get this.ClearBuilder() </summary>
		public Byte ClearBuilder { get { unchecked { return firstData; } } }






		/// <summary> Create instance of class Pdf.Pcl.ControlFactory</summary>
		public ControlFactory(byte activeContainer, byte node, byte pathID, byte previousAddress, byte previousReason, byte lockInstance, byte addressCount, byte firstData)
		{
			{ this.activeContainer = activeContainer; this.node = node; this.pathID = pathID; this.previousAddress = previousAddress; this.previousReason = previousReason; this.lockInstance = lockInstance; this.addressCount = addressCount; this.firstData = firstData; }
		} //Constructor
	} //Pdf.Pcl.ControlFactory
} //Mivoza.Pdf.Pcl
