/*
 * Parses two kinds of identification number text into fixed-width digit fields and builds a
 * 21-character zero-padded sort key from them. A caller runs TryParse first, which fills the
 * fields; BuildSortKey only joins those fields. The personal form has three dash-separated numeric
 * parts. The juridic form has a period number or a letter designation, then a sequence and a
 * serial.
 */
using System;


namespace Iris
{
    abstract class IdNumberBase
    {
        /// <summary>
        /// Only the personal parser sets this; the juridic parser leaves it unchanged.
        /// </summary>
        internal bool IsTwentyFirstCentury;

        internal abstract string BuildSortKey();
        internal abstract bool TryParse(string f);

    } // IdNumberBase


    class PersonalIdNumber : IdNumberBase
    {
        internal string FirstPart;
        internal string SecondPart;
        internal string ThirdPart;
        internal string Notes = "";

        override internal string BuildSortKey()
        {
            // A successful parse leaves 10, 4 and 6 digits, so the key is 20 digits plus a
            // trailing space.
            return (FirstPart + SecondPart + ThirdPart).PadLeft(20, '0') + " ";

        } // BuildSortKey


        override internal bool TryParse(string f)
        {
            f = f.ToUpper().Replace(".", "");
            if (f == "") return false;


            // Only the first piece of the split on D is kept, so any text after a D is dropped.
            string[] fs = FenviNia.AppHelper.SplitNonEmpty(f, "D");
            f = fs[0].Replace(" ", "");

            string[] __f = FenviNia.AppHelper.SplitNonEmpty(f, "-");
            if (__f.Length != 3) return false;
            if (__f[0].Length == 0 || __f[1].Length == 0 || __f[2].Length == 0) return false;

            uint nu;
            if (!uint.TryParse(__f[0], out nu)) return false;
            if (!uint.TryParse(__f[1], out nu)) return false;
            if (!uint.TryParse(__f[2], out nu)) return false;

            // These limits make the padding below produce exactly 10, 4 and 6 digits.
            if (__f[0].Length > 10 || __f[1].Length > 4 || __f[2].Length > 6) return false;

            FirstPart = __f[0].PadLeft(10, '0');
            SecondPart = __f[1].PadLeft(4, '0');
            ThirdPart = __f[2].PadLeft(6, '0');
            // Digits 3 to 5 of the padded first part must read below 005; for example, 0000012345
            // gives 000, which is true.
            IsTwentyFirstCentury = (int.Parse("" + FirstPart[3] + FirstPart[4] + FirstPart[5]) < 5 ? true : false);



            // dz stays -1 outside this case or when dv is 1 to 9, and then no rewrite happens.
            int dz = -1;
            string auxy = "" + FirstPart[5] + FirstPart[6];

            if (IsTwentyFirstCentury)
            {

                int dv = int.Parse((auxy) + "");
                if (dv == 0) dz = 0;
                if (dv >= 10 && dv <= 18) dz = dv - 9;
                if (dv >= 19 && dv <= 22) dz = dv - 18;
                if (dv >= 23 && dv <= 25) dz = dv - 16;
                if (dv >= 26 && dv <= 33) dz = dv - 24;
                if (dv >= 34 && dv <= 42) dz = dv - 33;
                if (dv >= 43 && dv <= 49) dz = dv - 42;

            }
            // The SW prefix anchors the match to the start: nine matched characters become seven,
            // keeping ten. For example, 0000012345 with auxy 12 gives dz 3 and becomes 0000003345.
            if (dz != -1) FirstPart = ("SW" + FirstPart).Replace("SW00000" + auxy, "000000" + dz);

            return true;

        }

    } // PersonalIdNumber

    class JuridicIdNumber : IdNumberBase
    {
        /// <summary>
        /// Decides only whether an NT marker switches CategoryDigit to 0.
        /// </summary>
        private bool isJuridicNT;

        internal string CategoryDigit = "5";
        internal string PeriodNumber = "00";
        internal string Designation = "00";
        internal string Sequence = "0000";
        internal string Serial = "00000";
        internal string Padding = " ";

        internal JuridicIdNumber(bool _isJuridicNT)
        {
            isJuridicNT = _isJuridicNT;
        }

        override internal string BuildSortKey()
        {

            // Letter designations map to two-digit codes, and any other value except 00 yields an
            // empty key.
            string ls = Designation;
            if (ls == "NT") ls = "43";
            else if (ls == "AV") ls = "15";
            else if (ls == "PI") ls = "79";
            else if (ls == "PE") ls = "75";
            else if (ls == "E0" || ls == "N0") ls = "50";
            else if (ls != "00") return "";

            int v;
            if (!int.TryParse(ls, out v)) return "";

            // For 3NT-12-345 with isJuridicNT set, the result is 0, 03, 43, 012, 00345 and a
            // space, left-padded to 21.
            return (CategoryDigit + PeriodNumber + ls + Sequence + Serial + Padding).PadLeft(21, '0');

        } // BuildSortKey

        override internal bool TryParse(string f)
        {
            // Dash markers join the first part and spaces become separators, so 3-nt-12-345
            // becomes 3NT-12-345.
            f = f.ToUpper().Replace(".", "").Replace("-NT", "NT").Replace("-PI", "PI").Replace("-AV", "AV").Replace("  ", "-").Replace(" ", "-");

            string[] __f = FenviNia.AppHelper.SplitNonEmpty(f, "-");

            if (__f.Length != 3) return false;
            if (__f[0].Length == 0 || __f[1].Length == 0 || __f[2].Length == 0) return false;

            // A marker found after position 0 sets the designation and is then stripped, so the
            // rest can parse as a period.
            if (__f[0].IndexOf("NT") >= 1 || __f[0].IndexOf("PI") >= 1 || __f[0].IndexOf("AV") >= 1)
            {
                if (__f[0].IndexOf("PI") >= 1) Designation = "PI";
                if (__f[0].IndexOf("NT") >= 1)
                {
                    if (isJuridicNT) CategoryDigit = "0";
                    Designation = "NT";
                }
                if (__f[0].IndexOf("AV") >= 1) Designation = "AV";
                __f[0] = __f[0].Replace("NT", "").Replace("PI", "").Replace("AV", "");

            }

            uint nu;

            // A numeric first part is a period from 1 to 13; otherwise it is a designation of up
            // to two characters padded with 0, so E becomes E0.
            bool b34 = uint.TryParse(__f[0], out nu);
            if (b34)
            {
                if (nu < 1 || nu > 13) return false;
                PeriodNumber = nu.ToString().PadLeft(2, '0');
            }
            else
            {
                if (__f[0].Length > 2) return false;
                Designation = __f[0].ToString().PadRight(2, '0');
            }


            uint tu;
            if (!uint.TryParse(__f[1], out tu)) return false;
            // The sequence is padded to three digits and may have four; in the designation form,
            // four digits widen Padding.
            Sequence = __f[1].ToString().PadLeft(3, '0');
            if (Sequence.Length > 4) return false;

            if (!b34 && Sequence.Length == 4)
            {
                Padding = "   ";
            }

            // Serials may have five digits, or six in the designation form and for NT; six digits
            // widen Padding unless the designation is NT.
            int lk = 5;
            uint pu;
            if (!uint.TryParse(__f[2], out pu)) return false;
            Serial = __f[2].ToString().PadLeft(5, '0');

            if (!b34 || Designation == "NT")
            {
                if (Serial.Length == 6)
                {
                    lk = 6;
                    if (Designation != "NT")
                        Padding = "   ";
                }
            }


            if (Serial.Length > lk) return false;


            return true;


        }

    } // JuridicIdNumber



} // Iris
