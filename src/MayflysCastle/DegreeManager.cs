/*
 * Keeps a static list of names, each with a space-separated degrees text, and converts it to and
 * from one comma-separated string of the form count,name,degrees,name,degrees,... LoadDegrees and
 * GetDegreeString are the read and write ends of that format, and GetStringComma does the field
 * splitting. The other methods query or extend the entries in memory. Degree holds one entry and
 * renders itself as name,degrees, for the written string.
 */
using System;
using System.Collections.Generic;

namespace MayflysCastle
{
    public class DegreeManager
    {
        static List<Degree> degreeList;

        public static int LoadDegrees(string degreeStr)
        {
            // An empty input returns 0 and leaves any loaded list untouched; any other input
            // clears the list and refills it. The returned count is the first field even when
            // entries with empty fields were skipped, and int.Parse throws if that field is not a
            // number. "2,aa,x y,bb,z," adds aa with "x y" and bb with "z".
            if (degreeStr == string.Empty)
                return 0;

            if (degreeList == null)
                degreeList = new List<Degree>();
            degreeList.Clear();

            int count = int.Parse(GetStringComma(degreeStr, 0));
            for (int i = 0; i < count; i++)
            {
                string name = GetStringComma(degreeStr, i * 2 + 1);
                string degrees = GetStringComma(degreeStr, i * 2 + 2);
                if (name != string.Empty && degrees != string.Empty)
                    degreeList.Add(new Degree(name, degrees));
            }

            return count;
        }

        /// <summary>
        /// Returns field fieldIndex of a comma-separated string. An out-of-range index gives "".
        /// </summary>
        public static string GetStringComma(string target, int fieldIndex)
        {
            string field = string.Empty;

            int commaCount = 0;
            // The number of commas seen so far tells which field the scan is in. For "2,aa,x y,"
            // and index 2, the loop collects 'x', ' ' and 'y' and returns at the third comma. A
            // final field with no trailing comma is returned when the loop ends.
            for (int i = 0; i < target.Length; i++)
            {
                if (target[i] == ',')
                    commaCount++;

                if (fieldIndex + 1 == commaCount)
                    return field;

                if (fieldIndex == commaCount && target[i] != ',')
                    field += target[i];
            }

            return field;
        }

        public static string GetDegreeString()
        {
            //記録したものをstringに戻す
            string str = string.Empty;

            // Before any load or SetDegree this returns an empty string. Otherwise it returns the
            // count followed by each entry's name,degrees, text, which LoadDegrees can read back.
            if (degreeList != null)
            {
                str = degreeList.Count.ToString() + ",";

                foreach (Degree degree in degreeList)
                {
                    str += degree.degreeString;
                }
            }

            return str;
        }

        public static string GetDegrees(string name)
        {
            if (degreeList != null)
            {
                // The first entry with a matching name wins; an unknown name or a missing list
                // gives an empty string.
                foreach (Degree degree in degreeList)
                {
                    if (degree.name == name)
                    {
                        return degree.degrees;
                    }
                }
            }
            return string.Empty;
        }

        public static bool HasDegree(string name, string degreeKind)
        {

            if (degreeList != null)
            {
                foreach (Degree degree in degreeList)
                {
                    if (degree.name == name)
                    {
                        // Matching is by substring within the degrees text.
                        return degree.degrees.Contains(degreeKind);
                    }
                }
            }

            return false;
        }

        public static void AddDegree(string name, string degreeKind)
        {
            // Only extends an existing entry: an unknown name or a missing list changes nothing,
            // and a kind already present is not added again. "x" plus "y" becomes "x y".
            if (degreeList != null)
            {
                for (int i = 0; i < degreeList.Count; i++)
                {
                    if (degreeList[i].name == name)
                    {
                        if (degreeList[i].degrees.Contains(degreeKind))
                            break;

                        degreeList[i].degrees += " " + degreeKind;
                        degreeList[i] = new Degree(name, degreeList[i].degrees);
                        return;
                    }
                }
            }
        }

        public static void SetDegree(Degree degree)
        {
            // Appends without checking the name, so a repeated name becomes a second entry and
            // lookups find the first one.
            if (degreeList == null)
                degreeList = new List<Degree>();

            if (degreeList != null)
            {
                degreeList.Add(degree);
            }
        }

    }

    public class Degree
    {

        public string name;
        public string degrees;
        public string degreeString
        {
            // Ends with a comma so that entries can be joined directly after the count.
            get { return name + "," + degrees + ","; }
        }

        public Degree(string name, string degrees)
        {
            this.name = name;
            this.degrees = degrees;
        }
    }

}
