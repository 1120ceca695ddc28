/*
 * Evaluates a PDF type 4 (PostScript calculator) function stored in a stream. EnsureParsed
 * tokenizes the decoded stream once and compiles it into a flat instruction list. Each brace block
 * in that list ends with a "return", and each if/ifelse gets four slots that are patched with the
 * operator and jump addresses. Calculate clamps the inputs to Domain, pushes them on an
 * OperandStack, runs Execute from index 0, and pops the outputs in reverse, clamping them to
 * Range. The compiled list is cached until PostScript is assigned, which clears it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Represents PostScript function in PDF document.
	/// </summary>
	public class PdfPostScriptFunction : PdfFunction
	{
		/// <summary>
		/// Used for a function read from a document; it parses at once, so the dictionary must be a
		/// PdfCosStream for the casts in EnsureParsed to work.
		/// </summary>
		internal PdfPostScriptFunction(PdfCosDictionary dictionary)
			: base(dictionary)
		{
			EnsureParsed();
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.PdfFunctions.PdfPostScriptFunction
		/// </summary>
		public PdfPostScriptFunction()
			: base(new PdfCosStream())
		{
			// Function type 4 marks a PostScript calculator function in PDF.
			CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(4);
		}

		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.PdfFunctions.PdfPostScriptFunction
		/// </summary>
		/// <param name="postScript">PostScript code</param>
		public PdfPostScriptFunction(byte[] postScript)
			: this()
		{
			// Goes through the property setter, so any cached instructions are discarded.
			PostScript = postScript;
			CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(4);
		}

		/// <summary>
		/// PostScript code of this function.
		/// </summary>
		public byte[] PostScript
		{
			get
			{
				// Returns the raw stream bytes, while EnsureParsed lexes DecodedStream.
				return (CosDictionary as PdfCosStream).Stream;
			}
			set
			{
				// A null program is rejected; an empty array is accepted and compiles to no
				// instructions.
				if (value == null)
				{
					throw new ArgumentNullException("Stream", "Stream cannot be null.");
				}

				(CosDictionary as PdfCosStream).Stream = value;
				// Clearing the cache makes the next EnsureParsed or Calculate recompile the new
				// code.
				instructions = null;
			}
		}

		/// <summary>
		/// Defines kinds of instructions of PostScript function.
		/// </summary>
		enum InstructionType
		{
			/// <summary>
			/// Empty placeholder. 
			/// </summary>
			None,

			/// <summary>
			/// Numeric operand. 
			/// </summary>
			Number,

			/// <summary>
			/// Function command. 
			/// </summary>
			Operator,

			/// <summary>
			/// Jump address used by if and ifelse.
			/// </summary>
			Address
		}

		/// <summary>
		/// One compiled step; Operand holds the number for Number, an index into Operators for
		/// Operator, and an instruction index for Address.
		/// </summary>
		class Instruction
		{
			InstructionType code;
			double operand;

			internal Instruction() { }
			internal Instruction(InstructionType code, double operand)
			{
				this.code = code;
				this.operand = operand;
			}

			internal InstructionType Code
			{
				get
				{
					return code;
				}
				set
				{
					code = value;
				}
			}
			internal double Operand
			{
				get
				{
					return operand;
				}
				set
				{
					operand = value;
				}
			}

			/// <summary>
			/// For example, a "dup" instruction prints as "Operator:11", because dup is at index 11
			/// in Operators.
			/// </summary>
			public virtual string ToText()
			{
				return string.Format("{0}:{1}", code, operand);
			}
		}


		/// <summary>
		/// Supported PostScript commands.
		/// </summary>
		static string[] Operators = new string[] {
			"abs", "add", "and", "atan", "bitshift", "ceiling", "copy", "cos", "cvi", "cvr",
			"div", "dup", "eq", "exch", "exp", "false", "floor", "ge", "gt", "idiv",
			"index", "le", "ln", "log", "lt", "mod", "mul", "ne", "neg", "not",
			"or", "pop", "roll", "round", "sin", "sqrt", "sub", "true", "truncate", "xor", 
			"if", "ifelse", "return"
		};

		/// <summary>
		/// Compiled program, or null when the stream has not been parsed since the last change.
		/// </summary>
		List<Instruction> instructions;

		/// <summary>
		/// Compiles only when the cache is empty, so repeated Calculate calls reuse the same list.
		/// </summary>
		internal void EnsureParsed()
		{
			if (instructions == null)
			{
				instructions = new List<Instruction>();

				// One scratch buffer receives the bytes of each token and is shared by every
				// recursive ParseBlock call.
				byte[] buffer = new byte[64];

				Pcl.Lexer lexer = new Pcl.Lexer((CosDictionary as PdfCosStream).DecodedStream);
				// The boolean result is not checked; parsing stops at the first token it cannot
				// handle, and the instructions added before that point stay in the list.
				ParseBlock(lexer, buffer);
			}
		}

		/// <summary>
		/// Calculates function with specified inputs. 
		/// </summary>
		/// <param name="input">Array of input values.</param>
		/// <returns>Array of calculated outputs.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override double[] Calculate(double[] input)
		{
			// Makes sure a program exists even after PostScript was reassigned.
			EnsureParsed();

			OperandStack stack = new OperandStack();
			double value;
			int i;
			int inputCount = InputCount;
			int outputCount = OutputCount;
			double[] output = new double[outputCount];

			double[] domain = Domain;
			double[] range = Range;

			for (i = 0; i < inputCount; i++)
			{
				// Clamps each input to its [min, max] pair in Domain; with a domain of 0 1, an
				// input of 1.5 becomes 1 and an input of -2 becomes 0.
				value = input[i] > domain[2 * i + 1] ? domain[2 * i + 1] : input[i] < domain[2 * i] ? domain[2 * i] : input[i];

				stack.PushNumber(value);
			}

			// Runs from the first instruction. Leading placeholder slots of a top-level brace
			// block are skipped, and the "return" at the block's end stops the run.
			Execute(stack, 0);

			// The last output sits on top of the stack, so outputs are filled from the highest
			// index down. An empty stack yields 0.
			for (i = outputCount - 1; i >= 0; i--)
			{
				value = stack.PopNumber();

				// Clamps each output to its [min, max] pair in Range in the same way the inputs
				// are clamped.
				output[i] = value > range[2 * i + 1] ? range[2 * i + 1] : value < range[2 * i] ? range[2 * i] : value;
			}

			return output;
		}
        
        /// <summary>
        /// Appends instructions for tokens until '}' (returns true), end of input, or a token it
        /// cannot handle (both return false). It recurses once for each nested brace block.
        /// </summary>
        bool ParseBlock(Pcl.Lexer lexer, byte[] buffer)
		{
			bool ok = true;

			int length = 0; // Token length
			Pcl.TokenKind tokenType = Pcl.TokenKind.Null; // Token type
			Instruction instruction = null;

			int blockStart = -1;
			int firstBlock = -1;
			int secondBlock = -1;

			while (ok)
			{
				// A negative length signals a lexer error and ends this block with failure.
				length = lexer.ReadToken(buffer, out tokenType);

				// Error in token.
				if (length < 0)
				{
					ok = false;
					break;
				}

				switch (tokenType)
				{
					// End of input also sets ok to false, so a block that is still open reports
					// failure to its caller.
					case Pcl.TokenKind.EndOfFile: // End of chunk
						ok = false;
						break;

					case Pcl.TokenKind.Integer: // Integer.
					case Pcl.TokenKind.Real: // Double.
						{
							double number = Pcl.PdfStringUtils.ParseNumber(buffer, 0, length);

							instruction = new Instruction(InstructionType.Number, number);
							instructions.Add(instruction);
						}
						break;

					// Reserves four slots before the block: [0] the operator, [1] the else
					// address, [2] the then address, [3] the address after the construct.
					case Pcl.TokenKind.ProcedureStart: // '{' Open shortcut of block. 
						{
							secondBlock = -1;

							// Shortcutes for if and ifelse.
							blockStart = instructions.Count;
							instructions.Add(new Instruction());
							instructions.Add(new Instruction());
							instructions.Add(new Instruction());
							instructions.Add(new Instruction());

							firstBlock = instructions.Count;

							// The recursive call consumes the block through its '}' and appends a
							// "return", so the next token follows the closing brace.
							ok = ParseBlock(lexer, buffer);

							if (ok)
							{
								length = lexer.ReadToken(buffer, out tokenType);

								if (length < 0)
								{
									ok = false;
								}
								else
								{
									// A second brace block right after the first is the false
									// branch of an ifelse.
									if (tokenType == Pcl.TokenKind.ProcedureStart)
									{
										secondBlock = instructions.Count;

										ok = ParseBlock(lexer, buffer);

										if (!ok) break;

										length = lexer.ReadToken(buffer, out tokenType);

										if (length < 0)
										{
											ok = false;
											break;
										}
									}

									if (tokenType == Pcl.TokenKind.Operator)
									{
										string name = Pcl.WinAnsiEncoding.Instance.Decode(buffer, 0, length);

										// For "if", slot [1] stays a None placeholder. A second
										// block before "if" makes the construct invalid.
										if (name == "if")
										{
											if (secondBlock >= 0)
											{
												ok = false;
											}
											else
											{
												// Slot [3] takes the list length at this point,
												// which is the index just past the last block's
												// "return".
												instructions[blockStart].Code = InstructionType.Operator;
												instructions[blockStart].Operand = Array.IndexOf<string>(Operators, "if");

												instructions[blockStart + 2].Code = InstructionType.Address;
												instructions[blockStart + 2].Operand = firstBlock;

												instructions[blockStart + 3].Code = InstructionType.Address;
												instructions[blockStart + 3].Operand = instructions.Count;
											}
										}
										else if (name == "ifelse")
										{
											// For example, "{ 1 } { 0 } ifelse" compiled at index
											// 10 gives slot 11 = 16 (else), slot 12 = 14 (then)
											// and slot 13 = 18 (after).
											if (secondBlock < 0)
											{
												ok = false;
											}
											else
											{
												instructions[blockStart].Code = InstructionType.Operator;
												instructions[blockStart].Operand = Array.IndexOf<string>(Operators, "ifelse");

												instructions[blockStart + 1].Code = InstructionType.Address;
												instructions[blockStart + 1].Operand = secondBlock;

												instructions[blockStart + 2].Code = InstructionType.Address;
												instructions[blockStart + 2].Operand = firstBlock;

												instructions[blockStart + 3].Code = InstructionType.Address;
												instructions[blockStart + 3].Operand = instructions.Count;
											}
										}
										else
										{
											ok = false;
										}
									}
									else
									{
										ok = false;
									}
								}
							}
						}
						break;

					// Each block ends with "return" so that a recursive Execute started at the
					// block stops there.
					case Pcl.TokenKind.ProcedureEnd: // '}' Close of code block.
						instruction = new Instruction();
						instruction.Code = InstructionType.Operator;
						instruction.Operand = Array.IndexOf<string>(Operators, "return");
						instructions.Add(instruction);
						return true;

					case Pcl.TokenKind.Operator: // Command
						{
							string name = Pcl.WinAnsiEncoding.Instance.Decode(buffer, 0, length);
							// A name missing from Operators stops the parse. A name that is listed
							// but has no case in Execute compiles, yet does nothing when run.
							int index = Array.IndexOf<string>(Operators, name);

							if (index < 0)
							{
								ok = false;
							}
							else
							{
								instruction = new Instruction(InstructionType.Operator, index);
								instructions.Add(instruction);
							}
						}
						break;

					// Other token kinds, such as names or strings, are not supported in this
					// language and stop the parse.
					default:
						ok = false;
						break;
				}
			}

			return ok;
		}

		/// <summary>
		/// Runs instructions from start until a "return" or the end of the list. Branches are run
		/// through recursive calls on the same stack.
		/// </summary>
		void Execute(OperandStack stack, int start)
		{
			int firstInt;
			int secondInt;

			double first;
			double second;

			bool firstBool = true;
			bool secondBool = true;

			for (int i = start; i < instructions.Count; i++)
			{
				InstructionType code = instructions[i].Code;

				// None and Address instructions have no case, so execution steps over placeholder
				// slots and jump targets.
				switch (code)
				{
					case InstructionType.Number:
						stack.PushNumber(instructions[i].Operand);
						break;

					case InstructionType.Operator:
						// Maps the stored index back to the operator name; a new operator needs
						// both an entry in Operators and a case here.
						string op = Operators[(int)instructions[i].Operand];

						switch (op)
						{
							case "abs": stack.PushNumber(System.Math.Abs(stack.PopNumber())); break;
							case "add": { first = stack.PopNumber(); second = stack.PopNumber(); stack.PushNumber(first + second); } break;
							// "and", "or", "xor" and "not" check only the type tag of the top
							// entry: booleans give logical results, and numbers are cast to int
							// and combined bitwise.
							case "and":
								if (stack.IsBooleanOnTop)
								{
									firstBool = stack.PopBoolean();
									secondBool = stack.PopBoolean();
									stack.PushBoolean(firstBool && secondBool);
								}
								else
								{
									firstInt = (int)stack.PopNumber();
									secondInt = (int)stack.PopNumber();
									stack.PushNumber(firstInt & secondInt);
								}
								break;
							// Result is in degrees and normalized to [0, 360); for example, "-1 0
							// atan" gives Atan2(-1, 0) = -90, which becomes 270.
							case "atan":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();

									first = System.Math.Atan2(first, second) * 180 / System.Math.PI;

									if (first < 0)
									{
										first += 360d;
									}

									stack.PushNumber(first);
								}
								break;
							// A positive count shifts left, and a negative count shifts right
							// through uint, so no sign fill occurs; for example, "-8 -1 bitshift"
							// pushes 2147483644.
							case "bitshift":
								{
									secondInt = (int)stack.PopNumber();
									firstInt = (int)stack.PopNumber();

									if (secondInt > 0)
									{
										stack.PushNumber(firstInt << secondInt);
									}
									else if (secondInt < 0)
									{
										stack.PushNumber((uint)firstInt >> -secondInt);
									}
									else
									{
										stack.PushNumber(firstInt);
									}
								}
								break;
							case "ceiling": { first = stack.PopNumber(); stack.PushNumber(System.Math.Ceiling(first)); } break;
							case "copy": stack.Copy(); break;
							// "sin" and "cos" take their argument in degrees and convert it to
							// radians before the call.
							case "cos": { first = stack.PopNumber(); stack.PushNumber(System.Math.Cos(first * System.Math.PI / 180)); } break;
							case "cvi": stack.PushNumber((int)stack.PopNumber()); break;
							case "cvr": stack.PushNumber(stack.PopNumber()); break;
							case "div": { second = stack.PopNumber(); first = stack.PopNumber(); stack.PushNumber(first / second); } break;
							case "dup": stack.Duplicate(); break;
							case "eq":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();
									stack.PushBoolean(first == second);
								}
								break;
							case "exch": stack.Exchange(); break;
							case "exp":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();
									stack.PushNumber(Math.Pow(first, second));
								}
								break;
							case "false": stack.PushBoolean(false); break;
							case "floor":
								{
									first = stack.PopNumber();
									stack.PushNumber(System.Math.Floor(first));
								}
								break;
							case "ge":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();
									stack.PushBoolean(first >= second);
								}
								break;
							case "gt":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();
									stack.PushBoolean(first > second);
								}
								break;
							// A zero divisor yields 0 instead of throwing. Division truncates
							// toward zero, so "-7 2 idiv" gives -3.
							case "idiv":
								{
									secondInt = (int)stack.PopNumber();
									firstInt = (int)stack.PopNumber();
									stack.PushNumber(secondInt == 0 ? 0 : (long)firstInt / secondInt);
								}
								break;
							case "index": stack.Index(); break;
							case "le":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();
									stack.PushBoolean(first <= second);
								}
								break;
							case "ln":
								{
									first = stack.PopNumber();
									stack.PushNumber(System.Math.Log(first));
								}
								break;
							case "log":
								{
									first = stack.PopNumber();
									stack.PushNumber(System.Math.Log10(first));
								}
								break;
							case "lt":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();
									stack.PushBoolean(first < second);
								}
								break;
							// Also yields 0 for a zero divisor; the sign follows the dividend, so
							// "-7 3 mod" gives -1.
							case "mod": { secondInt = (int)stack.PopNumber(); firstInt = (int)stack.PopNumber(); stack.PushNumber(secondInt == 0 ? 0 : (long)firstInt % secondInt); } break;
							case "mul": { second = stack.PopNumber(); first = stack.PopNumber(); stack.PushNumber(first * second); } break;
							case "ne":
								{
									second = stack.PopNumber();
									first = stack.PopNumber();
									stack.PushBoolean(first != second);
								}
								break;
							case "neg": { first = stack.PopNumber(); stack.PushNumber(-first); } break;
							case "not":
								if (stack.IsBooleanOnTop)
								{
									firstBool = stack.PopBoolean();
									stack.PushBoolean(!firstBool);
								}
								else
								{
									firstInt = (int)stack.PopNumber();
									stack.PushNumber(~firstInt);
								}
								break;
							case "or":
								if (stack.IsBooleanOnTop)
								{
									firstBool = stack.PopBoolean();
									secondBool = stack.PopBoolean();
									stack.PushBoolean(firstBool || secondBool);
								}
								else
								{
									firstInt = (int)stack.PopNumber();
									secondInt = (int)stack.PopNumber();
									stack.PushNumber(firstInt | secondInt);
								}
								break;
							// Removes the top entry whatever its type; the value is discarded.
							case "pop": stack.PopNumber(); break;
							// The shift amount is on top and the count n is below it.
							case "roll":
								{
									secondInt = (int)stack.PopNumber();
									firstInt = (int)stack.PopNumber();
									stack.Roll(firstInt, secondInt);
								}
								break;
							// Math.Round with no mode rounds halves to even, so 2.5 gives 2 and
							// 3.5 gives 4.
							case "round": { first = stack.PopNumber(); stack.PushNumber(System.Math.Round(first)); } break;
							case "sin":
								{
									first = stack.PopNumber();
									stack.PushNumber(System.Math.Sin(first * System.Math.PI / 180));
								}
								break;
							case "sqrt": { first = stack.PopNumber(); stack.PushNumber(System.Math.Sqrt(first)); } break;
							case "sub": { second = stack.PopNumber(); first = stack.PopNumber(); stack.PushNumber(first - second); } break;
							case "true": stack.PushBoolean(true); break;
							// Casting to int drops the fraction toward zero, so -2.7 gives -2.
							case "truncate": { first = stack.PopNumber(); stack.PushNumber((int)first); } break;
							case "xor":
								if (stack.IsBooleanOnTop)
								{
									firstBool = stack.PopBoolean();
									secondBool = stack.PopBoolean();
									stack.PushBoolean(firstBool ^ secondBool);
								}
								else
								{
									firstInt = (int)stack.PopNumber();
									secondInt = (int)stack.PopNumber();
									stack.PushNumber(firstInt ^ secondInt);
								}
								break;
							// Pops the condition; when it is true, the recursive call runs the
							// block until its "return", and then execution jumps past the
							// construct either way.
							case "if":
								firstBool = stack.PopBoolean();

								if (firstBool)
								{
									Execute(stack, (int)instructions[i + 2].Operand);
								}

								// Set to one less than the target because the for loop increments
								// i before the next step.
								i = (int)instructions[i + 3].Operand - 1;
								break;
							case "ifelse":
								firstBool = stack.PopBoolean();

								if (firstBool)
								{
									// Slot [2] holds the first block, which is the true branch;
									// slot [1] holds the second block, which is the false branch.
									Execute(stack, (int)instructions[i + 2].Operand);
								}
								else
								{
									Execute(stack, (int)instructions[i + 1].Operand);
								}

								i = (int)instructions[i + 3].Operand - 1;
								break;
							// Ends this call; for a branch, control goes back to the if or ifelse
							// in the caller.
							case "return": return;
						}

						break;
				}
			}
		}

		/// <summary>
		/// Stack kept as two parallel lists: values and type tags (1 = number, 0 = boolean); count
		/// stays equal to the length of each list.
		/// </summary>
		class OperandStack
		{
			List<double> values;
			List<byte> types;
			int count;

			internal OperandStack()
			{
				values = new List<double>();
				types = new List<byte>();

				count = 0;
			}


			internal void PushNumber(double value)
			{
				values.Add(value);
				types.Add(1);
				count++;
			}

			internal void PushBoolean(bool value)
			{
				// Booleans are stored as 1 or 0, so numeric operators read them as numbers.
				values.Add(value ? 1 : 0);
				types.Add(0);
				count++;
			}

			internal double PopNumber()
			{
				// An empty stack yields 0 instead of throwing, so underflow continues with zeros.
				if (count <= 0) return 0;

				double value = values[count - 1];

				values.RemoveAt(count - 1);
				types.RemoveAt(count - 1);

				count--;

				return value;
			}

			internal void Duplicate()
			{
				// Does nothing on an empty stack.
				if (count <= 0) return;

				values.Add(values[count - 1]);
				types.Add(types[count - 1]);

				count++;
			}

			internal void Exchange()
			{
				// With fewer than two entries, nothing is swapped.
				if (count <= 1) return;

				double top = values[count - 1];
				double below = values[count - 2];

				values[count - 1] = below;
				values[count - 2] = top;


				byte topType = types[count - 1];
				byte belowType = types[count - 2];

				types[count - 1] = belowType;
				types[count - 2] = topType;
			}

			/// <summary>
			/// Pops n and pushes a copy of the entry n places below the new top; with a b c on the
			/// stack, "1 index" pushes b. An n out of range does nothing.
			/// </summary>
			internal void Index()
			{
				int n = (int)PopNumber();

				if (n < 0 || n >= count) return;

				values.Add(values[count - n - 1]);
				types.Add(types[count - n - 1]);

				count++;
			}

			/// <summary>
			/// Pops n and pushes copies of the top n entries in order; a b "2 copy" gives a b a b.
			/// An n of zero or less, or one larger than the stack, does nothing.
			/// </summary>
			internal void Copy()
			{
				int n = (int)PopNumber();

				if (n <= 0 || n > values.Count) return;

				int p = values.Count - n;

				for (int k = 0; k < n; k++)
				{
					values.Add(values[p + k]);
					types.Add(types[p + k]);

					count++;
				}
			}

			internal bool PopBoolean()
			{
				// An empty stack reads as false, and any stored value above 0 counts as true.
				if (count <= 0) return false;

				double value = values[count - 1];

				values.RemoveAt(count - 1);
				types.RemoveAt(count - 1);

				count--;

				return value > 0;
			}

			internal bool IsBooleanOnTop
			{
				get
				{
					// An empty stack reports false, so logical operators take the numeric path.
					if (count <= 0) return false;

					return types[count - 1] == 0;
				}
			}

			/// <summary>
			/// Rotates the top n entries. A positive position moves entries toward the top: a b c
			/// with "3 1 roll" becomes c a b. An n larger than the stack is clamped to the stack
			/// size.
			/// </summary>
			internal void Roll(int n, int position)
			{
				if (n <= 0) return;
				if (n > this.values.Count)
				{
					n = this.values.Count;
				}

				if (position >= 0)
				{
					position = position % n;
				}
				else
				{
					// A negative position becomes the equivalent positive rotation; for n = 3, -1
					// becomes 2, so a b c turns into b c a.
					position = (-position) % n;

					if (position != 0)
					{
						position = n - position;
					}
				}

				for (int i = 0; i < position; i++)
				{
					double value = this.values[count - 1];
					byte type = this.types[count - 1];

					// Each pass moves the top entry to the bottom of the n-entry window and shifts
					// the others up by one.
					for (int j = count - 1; j > count - n; j--)
					{
						this.values[j] = this.values[j - 1];
						this.types[j] = this.types[j - 1];
					}

					this.values[count - n] = value;
					this.types[count - n] = type;
				}
			}
		}
	}
}
