/*
 * Reads a text file, splits it into lines and each line into comma fields, and passes each field
 * array to Parse, which subclasses override; the array helpers read one quoted value list from
 * those fields, moving the shared count index past it.
 */
using UnityEngine;
using System.Collections.Generic;

public class KSCSVParser {
	
	public KSCSVParser() {
		
	}
	
	public virtual void Parse(string[] inputData) {
				
	}
	
	public void LoadFile(string name) {
		string bulk = KSFileUtilAPI.readStringFromFile(name);
		string[] linesArray = bulk.Split('\n');
		for(int index =0; index < linesArray.Length; index++) {
			// Only the text before any '\r' is kept, so CRLF lines parse like LF lines.
			string[] speLine = linesArray[index].Split('\r');
			
			string[] resultLine = speLine[0].Split(',');
			Parse(resultLine);
			
		}
		
	}
	
	public bool VarifyKey(string keyValue) {
			
		if(keyValue == "data") {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reads fields from count onward until a second quote is seen, in the same field as the first
	/// or a later one; count is left just past that field.
	/// </summary>
	public void ParsingFloatArray(ref float[] refValue, string[] inputData, ref int count) {
		int index = 0;
		int mark = 0;
		do {
			string sValue = inputData[count++];
			if(sValue.Contains("\"")) { 
				// Quote characters are counted: fields '"1', '2', '3"' give marks 1, 1, 2 and
				// store 1, 2, 3, while a single field '"5"' counts 2 at once and ends the list.
				mark += sValue.Split('"').Length - 1;
				sValue = sValue.Trim('"');
			}

			
			refValue[index++] = (float)System.Convert.ToDouble(sValue, System.Globalization.CultureInfo.InvariantCulture);
			if(mark==2) break;
		} while(true);
	}
	
	public void ParsingIntArray(ref int[] refValue, string[] inputData, ref int count) {
		int index = 0;
		int mark = 0;
		do {
			string sValue = inputData[count++];
			if(sValue.Contains("\"")) { 
				mark += sValue.Split('"').Length - 1;
				sValue = sValue.Trim('"');
			}
			refValue[index++] = System.Convert.ToInt32(sValue);
			if(mark==2) break;
		} while(true);
	}

	public void ParsingStringArray(ref List<string> refValue, string[] inputData, ref int count) {
		int mark = 0;
		do {
			string sValue = inputData[count++];
			// An empty field ends the list even if no closing quote was seen.
			if(sValue.Length == 0) break;
			if(sValue.Contains("\"")) {
				mark += sValue.Split('"').Length - 1;
				sValue = sValue.Trim('"');
			}
			refValue.Add(sValue);
			if(mark==2) break;
		} while(true);
	}

}
