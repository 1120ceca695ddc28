namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// Token kinds returned by the Lexer. The values are those of the lexer's own
	/// token enumeration (TokenKind); the two naming sets used by the parsers are aliases.
	/// </summary>
	internal enum TokenType
	{
		None = -1,
		Integer = 0,
		Real = 1,
		Reference = 2,
		True = 3,
		False = 4,
		Trailer = 5,
		Obj = 6,
		StartObject = Obj,
		EndObj = 7,
		EndObject = EndObj,
		Null = 8,
		Stream = 9,
		StartStream = Stream,
		EndStream = 10,
		StartXref = 11,
		Xref = 12,
		Operator = 13,
		EndOfFile = 14,
		EndOfData = EndOfFile,
		Unknown = 15,
		DictionaryStart = 16,
		StartDictionary = DictionaryStart,
		DictionaryEnd = 17,
		EndDictionary = DictionaryEnd,
		StartList = 18,
		EndList = 19,
		StartProcedure = 20,
		EndProcedure = 21,
		Identifier = 22,
		String = 23,
	}
}
