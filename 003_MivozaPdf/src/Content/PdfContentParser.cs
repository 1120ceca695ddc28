/*
 * Reads a PDF content stream token by token, collects the operands, and passes each operator with
 * its operands to the overridable HandleOperator, then calls HandleEndParsing at the end. Numbers
 * go into a double array whose slot 0 holds their count, while names, strings, arrays and
 * dictionaries go into an object list, and both are cleared after every operator. Subclasses keep
 * a stack of graphics states and use the protected helpers to check operand counts, resolve named
 * resources up the Parent chain, and apply colour, line, text and matrix operators to a state.
 * HandleInlineImage reads image data straight from the object parser's stream, which exists only
 * while ParseContent is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content
{
	
	/// <summary>
	/// This class parses the contents of a page
	/// and passes each operator it encounters, together with its operands, to <see cref="HandleOperator"/>.
	/// </summary>
	public class PdfContentParser
	{
		/// <summary>
		/// The bottom of this stack is the state that drawing starts from; ResetGraphicsState replaces
		/// the whole stack with a single state.
		/// </summary>
		protected Stack<PdfGraphicsState> graphicsState;
		/// <summary>
		/// A new one is created by each ParseContent call and set back to null when that call
		/// returns, so HandleInlineImage can only use it from inside a HandleOperator callback.
		/// </summary>
		internal ObjectParser objectParser;
		/// <summary>
		/// Volatile, so a Stop call from another thread is seen by the parse loop, which checks
		/// this flag before it reads each token.
		/// </summary>
		private volatile bool stopRequested;
		/// <summary>
		/// An opaque value that is stored and returned through Context; nothing in this class reads
		/// it.
		/// </summary>
		protected object context;
		/// <summary>
		/// When an operator arrives, the start takes the previous end and the end takes the stream
		/// position after the operator token, so the span covers this operator together with the
		/// operands that came before it.
		/// </summary>
		protected long operatorStartIndex;
		protected long operatorEndIndex;
		/// <summary>
		/// Holds the non-numeric operands (names, strings, arrays, dictionaries) in the order they
		/// arrive, separate from the numbers.
		/// </summary>
		private List<PdfCosObject> objectOperandList;
		/// <summary>
		/// Slot 0 holds how many numbers are pending and slots 1..n hold them in order, so "1 0 0 1
		/// 50 100 cm" leaves {6, 1, 0, 0, 1, 50, 100}. The 65 slots fit 64 numbers before the array
		/// grows.
		/// </summary>
		private double[] numericOperands;
		/// <summary>
		/// ReadToken fills this with each token's bytes, and the next token overwrites them, so
		/// anything that must be kept has to be copied out.
		/// </summary>
		protected byte[] workBuffer;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfContentParser"/> class using default initial graphics state.
		/// </summary>
		public PdfContentParser()
		{
			graphicsState = new Stack<PdfGraphicsState>();
			// The stack starts with one state, so handlers have a current state to work on from
			// the first operator.
			graphicsState.Push(new PdfGraphicsState());
			objectOperandList = new List<PdfCosObject>();
			numericOperands = new double[65];
			numericOperands[0] = 0;
			stopRequested = false;
			workBuffer = new byte[16384];
		}
		
		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfContentParser(PdfGraphicsState initialGraphicsState)
		{
			graphicsState = new Stack<PdfGraphicsState>();
			// Pushes a new state built from the given one, not the given instance itself.
			graphicsState.Push(new PdfGraphicsState(initialGraphicsState));
			objectOperandList = new List<PdfCosObject>();
			numericOperands = new double[65];
			numericOperands[0] = 0;
			workBuffer = new byte[16384];
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object Context
		{
			get
			{
				return this.context;
			}
			set
			{
				this.context = value;
			}
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ParseContent(PdfStream stream, bool clearOperandsList, bool notifyEndParsing)
		{
			// Both positions are measured within this stream, so they restart at zero on each
			// call.
			operatorStartIndex = operatorEndIndex = 0;

			// When clearOperandsList is false, operands left pending after the last operator of an
			// earlier call are kept and go to the first operator in this stream.
			if (clearOperandsList == true)
			{
				objectOperandList.Clear();
				numericOperands[0] = 0;
			}

			PdfCosObject obj = null;
			objectParser = new ObjectParser(stream);
			int readed = 0;
			bool end = false;
			while (!end)
			{
				if (this.stopRequested)
					break;
				TokenKind nextToken;
				// The return value is the byte length of the token in workBuffer, and a negative
				// value marks an unreadable token.
				readed = this.objectParser.OrderActivity.ReadToken(this.workBuffer, out nextToken);
				if (readed < 0)
					throw new PdfInvalidPageContentException("Invalid token in page content stream.");

				// Token kinds that are not listed below fall through the switch and are dropped
				// without becoming operands.
				switch (nextToken)
				{
					case TokenKind.EndStream: //end
					case TokenKind.EndOfFile:
						end = true;
						// The continue restarts the while loop, whose condition then sees end and
						// leaves the loop.
						continue;

					case TokenKind.ArrayStart:
						// An array operand is read whole by LoadPane and kept as a single object
						// operand.
						obj = objectParser.LoadPane(this.workBuffer, 0, 0);
						objectOperandList.Add(obj);
						continue;

					case TokenKind.DictionaryStart: //inline image dictionary
						// A dictionary is read whole by UncheckDisk and queued like any other
						// object operand.
						obj = objectParser.UncheckDisk(this.workBuffer, 0, 0);
						objectOperandList.Add(obj);
						continue;

					case TokenKind.Name:
						// The decoded token gets a leading slash so it has the same "/Name" form
						// as PdfNames and as the strings compared elsewhere, such as "/DeviceRGB"
						// and "/Pattern".
						obj = PdfNames.GetMatchingName("/" + WinAnsiEncoding.Instance.Decode(this.workBuffer, 0, readed));
						objectOperandList.Add(obj);
						continue;

					case TokenKind.Integer: //numeric constant
					case TokenKind.Real:
						{
							// The count in slot 0 goes up by one and the number is stored at that
							// index. When the index reaches the array length the array doubles:
							// the 65th number grows it from 65 to 130 slots.
							int operandIndex = (int)numericOperands[0] + 1;
							if (operandIndex >= numericOperands.Length)
								Array.Resize(ref numericOperands, numericOperands.Length * 2);
							numericOperands[0] = operandIndex;
							numericOperands[operandIndex] = PdfStringUtils.ParseNumber(this.workBuffer, 0, readed);
							continue;
						}

					case TokenKind.String: //string constant
						{
							// The bytes are copied because workBuffer is reused for the next
							// token.
							byte[] str = new byte[readed];
							Array.Copy(this.workBuffer, str, readed);

							obj = new PdfCosString();
							((PdfCosString)obj).BinaryValue = str;

							objectOperandList.Add(obj);
							continue;
						}

					case TokenKind.Operator: //operator token
						{
							// Any content before the first operator falls into the first span,
							// because operatorEndIndex starts at 0.
							operatorStartIndex = operatorEndIndex;
							operatorEndIndex = stream.Position;

							var currentOperator = PdfContentStreamOperator.GetOperatorType(this.workBuffer, readed);
							// Handlers receive the live collections, which are cleared right after
							// this call, so a handler that needs operands later must copy them.
							HandleOperator(currentOperator, this.numericOperands, this.objectOperandList);

							objectOperandList.Clear();
							// Resetting the count is enough, because numbers above it are ignored
							// and later overwritten.
							if (numericOperands[0] > 0)
								numericOperands[0] = 0;
							continue;
						}
				}
			}

			// A stopped parse skips HandleEndParsing, so end-of-content work runs only after the
			// loop reached the end of the stream.
			if ((notifyEndParsing == true) && (stopRequested == false))
			{
				HandleEndParsing();
			}

			// Released here, which ends the window in which HandleInlineImage can read from the
			// stream.
			objectParser = null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void HandleEndParsing()
		{
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Stop()
		{
			// This only raises the flag, so parsing ends at the next token boundary, after any
			// HandleOperator call in progress has returned.
			stopRequested = true;
		}

		/// <summary>
		/// Discards every state on the stack and makes the given instance, not a copy, the only
		/// state.
		/// </summary>
		internal void ResetGraphicsState(PdfGraphicsState state)
		{
			this.graphicsState.Clear();
			this.graphicsState.Push(state);
		}

		/// <summary>
		/// For the listed operators it requires an exact count of numbers (slot 0) and of object
		/// operands, plus a type for the first object where one is expected. Any other operator
		/// returns true. Order between numbers and objects is not checked, because the two are
		/// collected separately.
		/// </summary>
		protected bool IsValidOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
		{
			bool isValid = true;

			switch (op)
			{
				case PdfContentStreamOperatorType.CCurveTo:
					isValid = doubleOperands[0] == 6 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.ConcatenateMatrix:
					isValid = doubleOperands[0] == 6 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.DisplayXObject:
					// XObject, colour space, graphics state and shading operators each need
					// exactly one name and no numbers.
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
					break;

				case PdfContentStreamOperatorType.LineTo:
					isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.MoveTextPosition:
					isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.MoveTextPositionSetLeading:
					isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.MoveTo:
					isValid = doubleOperands[0] == 2 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.Rectangle:
					isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetCharacterSpacing:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetCmykFill:
					isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetCmykStroke:
					isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetFillColorSpace:
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
					break;

				case PdfContentStreamOperatorType.SetFlatnessTolerance:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetGrayFill:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetGrayStroke:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetLineCap:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetLineJoin:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetLineWidth:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetMiterLimit:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetRgbFill:
					isValid = doubleOperands[0] == 3 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetRgbStroke:
					isValid = doubleOperands[0] == 3 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetStrokeColorSpace:
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
					break;

				case PdfContentStreamOperatorType.SetTextFontAndSize:
					// Font and size need one name and one number, in either order.
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
					break;

				case PdfContentStreamOperatorType.SetTextHorizontalScaling:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetTextLeading:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetTextMatrix:
					isValid = doubleOperands[0] == 6 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetTextRendering:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetTextRise:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetWordSpacing:
					isValid = doubleOperands[0] == 1 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.ShowText:
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
					break;

				case PdfContentStreamOperatorType.ShowText2:
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosArray;
					break;

				case PdfContentStreamOperatorType.ShowText3:
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
					break;

				case PdfContentStreamOperatorType.ShowText4:
					// This text operator needs two numbers and one string, for example "2 1
					// (abc)".
					isValid = doubleOperands[0] == 2 && objectOperands.Count == 1 && objectOperands[0] is PdfCosString;
					break;

				case PdfContentStreamOperatorType.VCurveTo:
					isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.YCurveTo:
					isValid = doubleOperands[0] == 4 && objectOperands.Count == 0;
					break;

				case PdfContentStreamOperatorType.SetGraphicsState:
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
					break;

				case PdfContentStreamOperatorType.SetShading:
					isValid = doubleOperands[0] == 0 && objectOperands.Count == 1 && objectOperands[0] is PdfCosName;
					break;
			}

			return isValid;
		}

		/// <summary>
		/// Looks for fontID in the container's Resources/Font, then repeats on each Parent
		/// dictionary, so a page can use fonts from its ancestors. The nearest match wins. A level
		/// whose Resources or Font entry is not a dictionary is skipped, and null is returned when
		/// the chain ends.
		/// </summary>
		protected PdfCosDictionary FindFontInResources(PdfCosDictionary containerDictionary, PdfCosName fontID)
		{
			PdfCosDictionary fontDictionary = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary resourceFonts = resources[PdfNames.Font] as PdfCosDictionary;
					if (resourceFonts != null)
					{
						fontDictionary = resourceFonts[fontID] as PdfCosDictionary;
					}
				}

				if (fontDictionary != null)
					break;

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return fontDictionary;
		}

		/// <summary>
		/// Walks the same Parent chain for the ColorSpace category but returns the entry as any
		/// object type, such as a name or an array.
		/// </summary>
		protected PdfCosObject FindColorSpaceInResources(PdfCosDictionary containerDictionary, PdfCosName colorSpaceID)
		{
			PdfCosObject colorSpace = null;
			// The device spaces need no resource, so the name itself is returned and later handed
			// to PdfColorSpace.CreateFromCosColorSpace as it is.
			if (colorSpaceID.Value == "/DeviceRGB" || colorSpaceID.Value == "/DeviceCMYK" || colorSpaceID.Value == "/DeviceGray")
				return colorSpaceID;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary resourceColorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;
					if (resourceColorSpaces != null)
					{
						colorSpace = resourceColorSpaces[colorSpaceID];
					}
				}

				if (colorSpace != null)
					break;

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return colorSpace;
		}

		/// <summary>
		/// Only a stream counts as a match here; any other entry under the ID is treated as missing
		/// and the search moves on to the parent.
		/// </summary>
		protected PdfCosStream FindXObjectInResources(PdfCosDictionary containerDictionary, PdfCosName xObjectID)
		{
			PdfCosStream xObject = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary resourceXObjects = resources[PdfNames.XObject] as PdfCosDictionary;
					if (resourceXObjects != null)
					{
						xObject = resourceXObjects[xObjectID] as PdfCosStream;
					}
				}

				if (xObject != null)
					break;

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return xObject;
		}

		/// <summary>
		/// Shading, pattern, ExtGState and property lookups below follow the same parent walk and
		/// accept only a dictionary entry.
		/// </summary>
		protected PdfCosDictionary FindShadingInResources(PdfCosDictionary containerDictionary, PdfCosName shadingID)
		{
			PdfCosDictionary shadingDictionary = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary resourceShadings = resources[PdfNames.Shading] as PdfCosDictionary;
					if (resourceShadings != null)
					{
						shadingDictionary = resourceShadings[shadingID] as PdfCosDictionary;
					}
				}

				if (shadingDictionary != null)
					break;

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return shadingDictionary;
		}

		protected PdfCosDictionary FindPatternInResources(PdfCosDictionary containerDictionary, PdfCosName patternID)
		{
			PdfCosDictionary pattern = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary resourcePatterns = resources[PdfNames.Pattern] as PdfCosDictionary;
					if (resourcePatterns != null)
					{
						pattern = resourcePatterns[patternID] as PdfCosDictionary;
					}
				}

				if (pattern != null)
					break;

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return pattern;
		}

		protected PdfCosDictionary FindExtGStateInResources(PdfCosDictionary containerDictionary, PdfCosName gsID)
		{
			PdfCosDictionary extGState = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary resourceExtGState = resources[PdfNames.ExtGState] as PdfCosDictionary;
					if (resourceExtGState != null)
					{
						extGState = resourceExtGState[gsID] as PdfCosDictionary;
					}
				}

				if (extGState != null)
					break;

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return extGState;
		}

		protected PdfCosDictionary FindPropertyInResources(PdfCosDictionary containerDictionary, PdfCosName propertyID)
		{
			PdfCosDictionary property = null;

			while (containerDictionary != null)
			{
				PdfCosDictionary resources = containerDictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PdfCosDictionary resourceProperties = resources[PdfNames.Properties] as PdfCosDictionary;
					if (resourceProperties != null)
					{
						property = resourceProperties[propertyID] as PdfCosDictionary;
					}
				}

				if (property != null)
					break;

				containerDictionary = containerDictionary[PdfNames.Parent] as PdfCosDictionary;
			}

			return property;
		}

		protected void HandleConcatenateMatrix(PdfGraphicsState gs, double[] doubleOperands)
		{
			// Operands 1 to 6 are the six matrix numbers in content-stream order, and the CTM of
			// the given state is changed in place through Multiply.
			PdfMatrix transformationMatrix = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
			gs.CTM.Multiply(transformationMatrix);
		}

		protected void HandleSetStrokeColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			// The ID is recorded even when no colour space object is found. In that case
			// StrokeColorSpace keeps its previous value unless the name is /Pattern.
			gs.StrokeColorSpaceID = colorSpaceID.Value;

			PdfCosObject colorSpaceObject = FindColorSpaceInResources(container, colorSpaceID);

			if (colorSpaceObject != null)
			{
				// CreateFromCosColorSpace may return null, and then no content stream name is set.
				gs.StrokeColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
				if (gs.StrokeColorSpace != null)
				{
					gs.StrokeColorSpace.ContentStreamName = colorSpaceID.Value;
				}
			}
			else
			{
				// pattern color space might have no corresponding resource
				if (colorSpaceID.Value == "/Pattern")
				{
					// A /Pattern space with no resource gets a pattern colour space built with
					// null and the pattern colour ID "/Pattern".
					gs.StrokePatternColorID = "/Pattern";
					gs.StrokeColorSpace = new PdfPatternColorSpace(null);
					gs.StrokeColorSpace.ContentStreamName = colorSpaceID.Value;
				}
			}
		}

		protected void HandleSetFillColorSpace(PdfGraphicsState gs, PdfCosDictionary container, PdfCosName colorSpaceID)
		{
			// Same steps as HandleSetStrokeColorSpace, applied to the fill fields.
			gs.FillColorSpaceID = colorSpaceID.Value;

			PdfCosObject colorSpaceObject = FindColorSpaceInResources(container, colorSpaceID);

			if (colorSpaceObject != null)
			{
				gs.FillColorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
				if (gs.FillColorSpace != null)
				{
					gs.FillColorSpace.ContentStreamName = colorSpaceID.Value;
				}
			}
			else
			{
				// pattern color space might have no corresponding resource
				if (colorSpaceID.Value == "/Pattern")
				{
					gs.FillPatternColorID = "/Pattern";
					gs.FillColorSpace = new PdfPatternColorSpace(null);
					gs.FillColorSpace.ContentStreamName = colorSpaceID.Value;
				}
			}
		}

		protected void HandleSetStrokeColor(PdfGraphicsState gs, double[] operands)
		{
			// An explicit colour clears any pattern selection and keeps the current colour space.
			// The component array is sized from slot 0, so "0.5 0.2 0.1" gives {0.5, 0.2, 0.1}.
			gs.StrokePatternColorID = "";
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetFillColor(PdfGraphicsState gs, double[] operands)
		{
			gs.FillPatternColorID = "";
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		protected void HandleSetRgbStroke(PdfGraphicsState gs, double[] operands)
		{
			// Unlike HandleSetStrokeColor, this also switches the stroke colour space. The array
			// length still comes from slot 0, which IsValidOperator limits to three.
			gs.StrokeColorSpaceID = "/DeviceRGB";
			gs.StrokeColorSpace = new PdfRgbColorSpace();
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetRgbFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceRGB";
			gs.FillColorSpace = new PdfRgbColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		protected void HandleSetCmykStroke(PdfGraphicsState gs, double[] operands)
		{
			// The CMYK and gray handlers follow the same steps, with four and one component
			// accepted by IsValidOperator.
			gs.StrokeColorSpaceID = "/DeviceCMYK";
			gs.StrokeColorSpace = new PdfCmykColorSpace();
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetCmykFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceCMYK";
			gs.FillColorSpace = new PdfCmykColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}

		protected void HandleSetGrayStroke(PdfGraphicsState gs, double[] operands)
		{
			gs.StrokeColorSpaceID = "/DeviceGray";
			gs.StrokeColorSpace = new PdfGrayColorSpace();
			gs.StrokeColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.StrokeColor, 0, gs.StrokeColor.Length);
		}

		protected void HandleSetGrayFill(PdfGraphicsState gs, double[] operands)
		{
			gs.FillColorSpaceID = "/DeviceGray";
			gs.FillColorSpace = new PdfGrayColorSpace();
			gs.FillColor = new double[(int)operands[0]];
			Array.Copy(operands, 1, gs.FillColor, 0, gs.FillColor.Length);
		}
		
		protected void HandleSetLineWidth(PdfGraphicsState gs, double[] operands)
		{
			// Slot 1 holds the first number.
			gs.LineWidth = operands[1];
		}

		protected void HandleSetLineCap(PdfGraphicsState gs, double[] operands)
		{
			// The number is truncated to int and cast to the enum, so 1.0 becomes (PdfLineCap)1.
			// Values outside the named members are cast all the same.
			gs.LineCap = (PdfLineCap)(int)operands[1];
		}

		protected void HandleSetLineJoin(PdfGraphicsState gs, double[] operands)
		{
			gs.LineJoin = (PdfLineJoin)(int)operands[1];
		}

		protected void HandleSetLineDashPattern(PdfGraphicsState gs, double[] operands, List<PdfCosObject> objectOperands)
		{
			// The phase is set only when a number is present, and the pattern only when an object
			// operand is present; each element is read as a number. For example "[3 2] 0" gives
			// pattern {3, 2} and phase 0.
			if (operands[0] > 0)
			{
				gs.DashPhase = operands[1];
			}
			if (objectOperands.Count > 0)
			{
				PdfCosArray dashArray = objectOperands[0] as PdfCosArray;
				double[] dashPattern = new double[dashArray.Length];
				for (int i = 0; i < dashPattern.Length; i++)
				{
					dashPattern[i] = dashArray.GetElementAsNumber(i);
				}
				gs.DashPattern = dashPattern;
			}
		}

		protected void HandleBeginText(PdfGraphicsState gs)
		{
			// At the start of each text object, both text matrices are replaced with newly
			// constructed default matrices.
			gs.Tm = new PdfMatrix();
			gs.Tlm = new PdfMatrix();
		}

		protected void HandleSetTextMatrix(PdfGraphicsState gs, double[] operands)
		{
			gs.Tm = new PdfMatrix(operands[1], operands[2], operands[3], operands[4], operands[5], operands[6]);
			// Tlm gets its own copy, so the in-place Translate applied later to Tm does not move
			// it.
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		protected void HandleMoveTextPosition(PdfGraphicsState gs, double[] operands)
		{
			// Tm is translated in place, then Tlm is copied from the result so both mark the start
			// of the new line.
			gs.Tm.Translate(operands[1], operands[2]);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		protected void HandleMoveTextPositionSetLeading(PdfGraphicsState gs, double[] operands)
		{
			HandleMoveTextPosition(gs, operands);
			// The leading is the negated y offset, so "0 -14" moves down 14 and sets the leading
			// to 14.
			gs.TextLeading = -operands[2];
		}

		protected void HandleMoveStartNextTextLine(PdfGraphicsState gs)
		{
			// Moves down by the current leading: with leading 14 the line moves by (0, -14).
			gs.Tm.Translate(0, -gs.TextLeading);
			gs.Tlm = new PdfMatrix(gs.Tm);
		}

		protected void HandleSetCharacterSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.CharacterSpacing = operands[1];
		}

		protected void HandleSetWordSpacing(PdfGraphicsState gs, double[] operands)
		{
			gs.WordSpacing = operands[1];
		}

		protected void HandleSetTextHorizontalScaling(PdfGraphicsState gs, double[] operands)
		{
			// The operand is a percentage stored as a factor, so 50 becomes 0.5.
			gs.HorizontalScaling = operands[1] / 100;
		}

		protected void HandleSetTextLeading(PdfGraphicsState gs, double[] operands)
		{
			gs.TextLeading = operands[1];
		}

		protected void HandleSetTextRendering(PdfGraphicsState gs, double[] operands)
		{
			// The number is truncated and cast to the enum, as in HandleSetLineCap.
			gs.TextRenderingMode = (PdfTextRenderingMode)(int)operands[1];
		}

		protected void HandleSetTextRise(PdfGraphicsState gs, double[] operands)
		{
			gs.TextRise = operands[1];
		}

		protected PdfVisualImage HandleInlineImage(PdfContentStreamContainer container, PdfCosDictionary imageDictionary, bool decodeImageData)
		{
			// With no dictionary given, one is read from the current stream position.
			if (imageDictionary == null)
			{
				imageDictionary = this.objectParser.UncheckDisk(this.workBuffer, 0, 0);
			}

			// One whitespace byte after the dictionary is consumed: CR, LF or space, with CR LF
			// taken as a pair. This way the image data begins at the next byte.
			int peek = this.objectParser.InsertServer.Peek();
			if (peek == 13 || peek == 10 || peek == 32)
			{
				this.objectParser.InsertServer.ReadByte();
				if (peek == 13 && this.objectParser.InsertServer.Peek() == 10)
				{
					peek = this.objectParser.InsertServer.ReadByte();
				}
			}

			// Each abbreviated key below is copied to its full name only when the full key is
			// absent, and the short key is then set to null, so later code reads only full names.
			PdfCosStream inlineImageDictionary = imageDictionary.ToStream();
			if (inlineImageDictionary[PdfNames.ColorSpace] == null)
			{
				inlineImageDictionary[PdfNames.ColorSpace] = inlineImageDictionary[PdfNames.CS];
				inlineImageDictionary[PdfNames.CS] = null;
			}

			PdfCosName colorSpaceName = inlineImageDictionary[PdfNames.ColorSpace] as PdfCosName;
			if (colorSpaceName != null)
			{
				// A named colour space is resolved through the container's resources and replaced
				// by the object found. An unresolved name stays a name.
				PdfCosObject colorSpaceObject = container.GetColorSpaceResource(colorSpaceName);
				if (colorSpaceObject != null)
				{
					inlineImageDictionary[PdfNames.ColorSpace] = colorSpaceObject;
				}
			}

			if (inlineImageDictionary[PdfNames.Width] == null)
			{
				inlineImageDictionary[PdfNames.Width] = inlineImageDictionary[PdfNames.W];
				inlineImageDictionary[PdfNames.W] = null;
			}

			if (inlineImageDictionary[PdfNames.Height] == null)
			{
				inlineImageDictionary[PdfNames.Height] = inlineImageDictionary[PdfNames.H];
				inlineImageDictionary[PdfNames.H] = null;
			}

			if (inlineImageDictionary[PdfNames.BitsPerComponent] == null)
			{
				inlineImageDictionary[PdfNames.BitsPerComponent] = inlineImageDictionary["/BPC"];
				inlineImageDictionary["/BPC"] = null;
			}

			if (inlineImageDictionary[PdfNames.Decode] == null)
			{
				inlineImageDictionary[PdfNames.Decode] = inlineImageDictionary[PdfNames.D];
				inlineImageDictionary[PdfNames.D] = null;
			}
			
			if (inlineImageDictionary[PdfNames.ImageMask] == null)
			{
				inlineImageDictionary[PdfNames.ImageMask] = inlineImageDictionary["/IM"];
				inlineImageDictionary["/IM"] = null;
			}

			if (inlineImageDictionary[PdfNames.DecodeParms] == null)
			{
				inlineImageDictionary[PdfNames.DecodeParms] = inlineImageDictionary[PdfNames.DP];
				inlineImageDictionary[PdfNames.DP] = null;
			}

			if (inlineImageDictionary[PdfNames.Filter] == null)
			{
				inlineImageDictionary[PdfNames.Filter] = inlineImageDictionary[PdfNames.F];
				inlineImageDictionary[PdfNames.F] = null;
			}

			// The byte seen before the current one in the EI scan. It starts at 0, which counts as
			// neither whitespace nor a delimiter.
			int prev = 0;

			PdfVisualImage image = null;

			if (decodeImageData == true)
			{
				// The decoder reads straight from the content stream, so the image bytes are
				// consumed in place.
				inlineImageDictionary.InternalStream = this.objectParser.InsertServer;
				inlineImageDictionary.IsInlineImage = true;
				
				long prevPos = this.objectParser.InsertServer.Position;
				image = PdfImageDecoder.Decode(inlineImageDictionary, true, true, null) as PdfVisualImage;
				long afterPos = this.objectParser.InsertServer.Position;

				// If decoding did not move the stream, the position is advanced by the decoded
				// stream's length to get past the data.
				if (prevPos == afterPos)
				{
					this.objectParser.InsertServer.Position += image.ImageStream.Length;
				}

				peek = this.objectParser.InsertServer.Peek();

				// If the next byte is 'I', the scan treats the 'E' as already read with whitespace
				// before it, so its first step reads that 'I' and checks what follows. A next byte
				// of 'E' is consumed here with the same effect.
				if (peek == 73) // 'I'
				{
					peek = 69;
					prev = 32;
				}
				else
				{
					if (peek == 69) // 'E'
					{
						prev = 32;
						this.objectParser.InsertServer.ReadByte();
					}
				}
			}
			else
			{
				//skip image data

				if (inlineImageDictionary[PdfNames.Filter] == null)
				{
					int width = inlineImageDictionary.GetEntryAsInt(PdfNames.Width, 0);
					int height = inlineImageDictionary.GetEntryAsInt(PdfNames.Height, 0);
					int bitsPerComponent = inlineImageDictionary.GetEntryAsInt(PdfNames.BitsPerComponent, 0);

					int numberOfComponents = 1;
					if (inlineImageDictionary[PdfNames.ColorSpace] != null)
					{
						PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(inlineImageDictionary[PdfNames.ColorSpace]);
						numberOfComponents = colorSpace.ColorComponentCount;
					}

					// At 1 bit, a row packs into (width + 7) / 8 bytes, so width 10 gives 2. At 8
					// bits, a row is width times components, so RGB width 10 gives 30. Any other
					// depth leaves 0, so nothing is skipped.
					int bytesPerLine = 0;
					switch (bitsPerComponent)
					{
						case 1: bytesPerLine = (width + 7) / 8; break;
						case 8: bytesPerLine = width * numberOfComponents; break;
					}

					// Skips all rows at once; width 10, height 4 at 1 bit advances 8 bytes.
					this.objectParser.InsertServer.Position += height * bytesPerLine;

					// With peek set to a space, the scan's first step just records a whitespace
					// prev and reads the next real byte.
					peek = 32;
				}
			}

			//find EI
			while (peek != -1)
			{
				// EI counts only when 'E' is followed by 'I', that 'I' is followed by whitespace,
				// and the 'E' comes after whitespace, '>' or '~'. This skips EI bytes inside
				// binary data. ReadByte returning -1 ends the scan at end of stream.
				if (peek == 69) // 'E'
				{
					peek = this.objectParser.InsertServer.ReadByte();
					if (peek == 73 && PdfLexerUtils.IsWhiteSpace(this.objectParser.InsertServer.Peek())) // 'I'
					{
						if (PdfLexerUtils.IsWhiteSpace(prev) || prev == '>' || prev == '~')
							break;
					}
				}

				// After a failed match, the byte read after 'E' becomes prev, so it still counts
				// as context for the next 'E'.
				prev = peek;
				peek = this.objectParser.InsertServer.ReadByte();
			}

			// The result is null when the data was skipped rather than decoded. The stream is left
			// just after the 'I' of EI, with the following whitespace not yet read.
			return image;
		}
	}
}
