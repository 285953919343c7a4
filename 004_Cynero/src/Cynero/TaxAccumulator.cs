/*
 * Collects sale amounts and their taxes into fixed arrays indexed by rate bucket, where a bucket
 * is the percentage times ten (12% goes to bucket 120). Accumulate is called once per item to fill
 * the arrays. ApplyPayment then moves a cent-balanced share of each bucket's net amount into
 * BaseByRate and recomputes the tax. SumGross, SumTotals, GetTaxTotal, GetTaxOn and RoundTotal
 * read the arrays after that. Rounding goes through RoundTo, and its rule depends on the static
 * UseCustomRounding flag, so one setting affects every instance.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Cynero;
using FenviNia;
using Norletia;

namespace Cynero
{
    internal class TaxAccumulator
    {
        static internal bool UseRounding;
        static internal bool UseFixedRounding;
        /// <summary>
        /// When false, RoundTo defers to AppHelper.RoundAwayFromZeroTo; when true, it uses its own
        /// digit-based rule.
        /// </summary>
        static internal bool UseCustomRounding;

        /// <summary>
        /// A bucket is the rate percent times ten, so only rates below 50% fit; a bucket index of
        /// 500 or more throws IndexOutOfRangeException.
        /// </summary>
        internal const int MaxBuckets = 500;

        private int dec = 3;
        private bool no2Point100UnderLower;
        private bool no2Down = false;
        private bool adjust100 = true;

        /// <summary>
        /// Gross and Discounts are indexed by the sum of an item's buckets, which is 0 for an item
        /// with no rates; the other arrays are indexed by each single rate's bucket.
        /// </summary>
        internal decimal[] AmountByRate = new decimal[MaxBuckets];
        internal decimal[] BaseByRate = new decimal[MaxBuckets];
        internal decimal[] Adjustments = new decimal[MaxBuckets];
        internal decimal[] Gross = new decimal[MaxBuckets];
        internal decimal[] Discounts = new decimal[MaxBuckets];
        internal decimal[] Taxable = new decimal[MaxBuckets];
        internal decimal[] Totals = new decimal[MaxBuckets];

        internal decimal Total;
        private decimal roundingRemainder;

        /// <summary>
        /// Truncates toward zero, so both 12.5 and 12.55 give 125; ToRate(125) then gives 0.125.
        /// </summary>
        internal static int ToBucket(decimal value) { return ((int)(value * 10)); }
        internal static decimal ToRate(int value) { return ((decimal)value / 1000); }
        internal static decimal BucketPercent(int value) { return AppHelper.RoundAwayFromZeroTo(ToRate(value) * 100, 1); }

        /// <summary>
        /// The base is b = amount × exAmount − electronicTaxRate, unless that value came from the
        /// database, in which case it goes to Discounts and b is not reduced. Example: amount 2,
        /// exAmount 5, rates {12} gives b = 10, a tax of 1.200 in AmountByRate[120], and Taxable,
        /// Totals and Gross at 120 each grow by 10.
        /// </summary>
        internal void Accumulate(decimal amount, decimal exAmount, decimal electronicTaxRate, bool isElectronicTaxRateFromDatabase, List<decimal> rateList)
        {
            decimal b = 0;
            // With this flag set, the tax base adds electronicTaxRate back onto b.
            bool remove = ConfigForm.IsFlagSet(ConfigForm.configFastFoodKey);
            decimal taxesIfNoTicketEt = 0;
            if (isElectronicTaxRateFromDatabase)
            {
                taxesIfNoTicketEt = electronicTaxRate;
                electronicTaxRate = 0;
            }

            b = amount * exAmount - electronicTaxRate;
            int n = 0;
            decimal tax;
            int pos;
            foreach (decimal r in rateList)
            {
                tax = RoundTo((b + (remove ? electronicTaxRate : 0)) * r / 100, dec);
                pos = ToBucket(r);

                AmountByRate[pos] = tax + AmountByRate[pos];
                Taxable[pos] = Taxable[pos] + b;
                Totals[pos] = Totals[pos] + b;
                // n sums the buckets, so an item with rates 12 and 5 puts its gross in bucket 170;
                // an item with an empty list puts it in bucket 0.
                n += pos;
            }

            Gross[n] = Gross[n] + b;
            Discounts[n] = Discounts[n] + taxesIfNoTicketEt;
        }

        internal decimal NetAmount(int i)
        {
            return Gross[i] - Discounts[i];
        }

        /// <summary>
        /// The shares are balanced so they sum to feeRate, which treats feeRate and dtRate as two
        /// parts of the net total. Example: bucket 120 nets 100, feeRate 25, dtRate 75 gives
        /// BaseByRate[120] = 25, and Gross[120] becomes 75.
        /// </summary>
        internal void ApplyPayment(decimal feeRate, decimal dtRate)
        {
            decimal totalRate = dtRate + feeRate;
            // With both rates zero the share is 0/1 = 0, so nothing moves.
            if (totalRate == 0) totalRate = 1;
            AllocateRounded(Gross, Discounts, BaseByRate, feeRate, totalRate);
            AllocateSimple(Taxable, Discounts, Adjustments, feeRate, totalRate);

            decimal remainder = 1 - (feeRate / totalRate);
            for (int i = 1; i < MaxBuckets; i++)
            {
                AmountByRate[i] = RoundTo(AmountByRate[i] * remainder, dec);
            }

            // no2Down and adjust100 keep their initial values in this class, so this loop runs and
            // replaces the scaled amounts with Gross times the bucket rate; in the example above
            // that is 75 × 0.12 = 9.000.
            if (!no2Down && adjust100)
                for (int i = 1; i < MaxBuckets; i++)
                    AmountByRate[i] = RoundTo(Gross[i] * ToRate(i), dec);
        }

        /// <summary>
        /// Example: 1.237 at two places returns 1.24, with fraction −0.003.
        /// </summary>
        internal static decimal SplitRounded(decimal dt, int size, out decimal fraction)
        {
            decimal i = RoundTo(dt, size);
            fraction = dt - i;
            return i;
        }

        internal static decimal RoundTo(decimal a, int size)
        {
            if (!UseCustomRounding) return AppHelper.RoundAwayFromZeroTo(a, size);
            int _dt = 1;
            for (int i = 0; i < size; i++) _dt *= 10;
            decimal amount = 0;

            long l = (long)Math.Truncate(a * _dt * 10);

            // At three places, a 4 in the third decimal followed by 5–9 is pulled down to 4, so
            // 1.2346 gives 1.234 while 1.2356 gives 1.236.
            if (size == 3)
            {
                long l1 = l % 100;
                if (l1 >= 45 && l1 < 50)
                {
                    l = l - l1 + 44;
                }
            }
            // For a negative a the remainder is never positive, so negative values are truncated
            // toward zero.
            if (l % 10 >= 5) amount = 1 / ((decimal)_dt);

            return Math.Truncate(a * _dt) / _dt + amount;
        }

        /// <summary>
        /// Includes bucket 0, unlike SumGross and the tax sums, which start at 1.
        /// </summary>
        internal decimal SumTotals()
        {
            decimal amount = 0;
            for (int i = 0; i < MaxBuckets; i++)
            {
                amount += BaseByRate[i];
            }

            return RoundTo(amount, 2);
        }

        internal decimal GetTaxOn(decimal factor)
        {
            decimal amount = 0;
            for (int i = 1; i < MaxBuckets; i++)
            {
                // Bucket 120 is rescaled by factor/12, so factor 10 turns 1.20 of tax into 1.00;
                // all other buckets pass through unchanged.
                if (i == 120)
                    amount += AmountByRate[i] * factor / 12;
                else amount += AmountByRate[i];
            }

            return RoundTo(amount, 2);
        }

        /// <summary>
        /// Returns −1 when no entry is positive; on ties the first index wins.
        /// </summary>
        internal static int IndexOfMax(decimal[] u1d)
        {
            int largestPos = -1;
            decimal largestIsNow = 0;
            for (int i = 0; i < u1d.Length; i++)
            {
                if (u1d[i] > largestIsNow)
                {
                    largestPos = i; largestIsNow = u1d[i];
                }
            }
            return largestPos;
        }
        internal static int IndexOfMin(decimal[] u1d)
        {
            int lowerPos = -1;
            decimal lowerIsNow = 9999999999;
            for (int i = 0; i < u1d.Length; i++)
            {
                if (u1d[i] < lowerIsNow)
                {
                    lowerPos = i; lowerIsNow = u1d[i];
                }
            }
            return lowerPos;
        }

        internal decimal SumGross()
        {
            decimal amount = 0;
            for (int v = 1; v < MaxBuckets; v++)
            {
                amount += Gross[v];
            }
            return RoundTo(amount, 2);
        }

        internal decimal GetTaxTotal()
        {
            decimal amount = 0;
            for (int v = 1; v < MaxBuckets; v++)
            {
                amount += AmountByRate[v];
            }
            // no2Point100UnderLower is never set here, so the sum is rounded to two places and the
            // leftover fraction is kept in roundingRemainder.
            if (no2Point100UnderLower) return AppHelper.RoundAwayFromZeroTo(amount, dec);
            return SplitRounded(amount, 2, out roundingRemainder);
        }

        /// <summary>
        /// Recomputes the tax total only to refresh roundingRemainder.
        /// </summary>
        private decimal GetRoundingRemainder()
        {
            roundingRemainder = 0;
            GetTaxTotal();
            return roundingRemainder;
        }

        /// <summary>
        /// Example: a tax sum of 1.237 rounds to 1.24 and leaves −0.003, so with the flag set a
        /// total of 10.237 becomes 10.234 and then 10.23.
        /// </summary>
        internal decimal RoundTotal(decimal total)
        {
            bool forceRounding = ConfigForm.IsFlagSet("forceNonFiscalRounding");
            if (forceRounding)
            {
                total += GetRoundingRemainder();
            }
            return AppHelper.RoundAwayFromZeroTo(total, 2);
        }

        internal static void AllocateRounded(decimal[] a, decimal[] m, decimal[] r, decimal w, decimal z)
        {
            AllocateLargest(a, m, r, w / z, w);
            for (int i = 0; i < MaxBuckets; i++)
            {
                a[i] -= r[i];
            }
        }

        /// <summary>
        /// Works like AllocateRounded, but each share is only rounded to cents and never balanced,
        /// so the shares may not sum to w.
        /// </summary>
        internal static void AllocateSimple(decimal[] a, decimal[] m, decimal[] r, decimal w, decimal z)
        {
            AllocateFloor(a, m, r, w / z, w);
            for (int i = 0; i < MaxBuckets; i++)
            {
                a[i] -= r[i];
            }
        }

        internal static void AllocateFloor(decimal[] a, decimal[] m, decimal[] r, decimal w, decimal z)
        {
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = AppHelper.RoundAwayFromZeroTo((a[i] - m[i]) * w, 2);
            }
        }

        /// <summary>
        /// Rounds each share to cents and keeps the cut-off fraction in r2. It then moves single
        /// cents until the shares sum to z: surplus cents come off the entry with the smallest
        /// fraction, and missing cents go to the one with the largest. If no fraction is positive
        /// while cents are still missing, it stops short.
        /// </summary>
        internal static void AllocateLargest(decimal[] a, decimal[] m, decimal[] r, decimal w, decimal z)
        {
            decimal[] r2 = new decimal[r.Length];
            decimal remainder2 = 0;

            for (int i = 0; i < r.Length; i++)
            {
                decimal amount = (a[i] - m[i]) * w;
                r2[i] = amount - AppHelper.RoundAwayFromZeroTo(amount, 2);
                amount -= r2[i];
                r[i] = amount;
                remainder2 += amount;
            }

            for (; remainder2 > z; remainder2 -= 0.01m)
            {
                int pos = IndexOfMin(r2);
                r[pos] -= 0.01m;
                r2[pos] += 0.01m;
            }

            for (; remainder2 < z; remainder2 += 0.01m)
            {
                int pos = IndexOfMax(r2);
                if (pos == -1) return;
                r[pos] += 0.01m;
                r2[pos] -= 0.01m;
            }
        }
    }
}
