/*
 * Plain property bags for a reply rooted at ECardRoot. It carries a status, messages, mode, card
 * and transaction data, batch and terminal identifiers, and a Closures list whose entries each
 * hold Purchases and Returns.
 */
using System.Collections.Generic;

namespace DorriNix
{
	public class Card
	{
		public string Product { get; set; }

		public string CardNumber { get; set; }

		public string HolderName { get; set; }
	}

	public class Mode
	{
		public string Description { get; set; }
	}

	public class Transaction
	{
		public string AuthorizationNumber { get; set; }

		public string Reference { get; set; }

		public string RetrievalReference { get; set; }

		public string DataTime { get; set; }

		public string ApplicationIdentifier { get; set; }

		public string LoyaltyDeferredNumber { get; set; }

		public string TID { get; set; }
	}

	public class ECardRoot
	{
		public string Status { get; set; }
		public List<string> Messages { get; set; }
		public Mode Mode { get; set; }
		public Card Card { get; set; }
		public Transaction Transaction { get; set; }
		/// <summary>
		/// Batch and ClosureQuantity are ints that read 0 when never set. Nothing checks
		/// ClosureQuantity against Closures.Count.
		/// </summary>
		public int Batch { get; set; }
		public string TerminalID { get; set; }
		public string MerchantID { get; set; }
		public string Reserved { get; set; }
		public string Signature { get; set; }
		public int ClosureQuantity { get; set; }
		public List<Closure> Closures { get; set; }
	}

	public class Closure
	{
		public string Status { get; set; }
		public string Result { get; set; }
		public string Host { get; set; }
		public int Batch { get; set; }
		public string DataTime { get; set; }
		public string TerminalID { get; set; }
		/// <summary>
		/// MerchantID is object here but string on ECardRoot, so readers must check its runtime
		/// type before use.
		/// </summary>
		public object MerchantID { get; set; }
		public Purchases Purchases { get; set; }
		public Returns Returns { get; set; }
	}

	/// <summary>
	/// Purchases and Returns have identical members but are separate types. Their amounts are
	/// double, so binary rounding applies.
	/// </summary>
	public class Purchases
	{
		public int Quantity { get; set; }
		public double Amount { get; set; }
		public double Tax { get; set; }
		public double OtherTax { get; set; }
	}

	public class Returns
	{
		public int Quantity { get; set; }
		public double Amount { get; set; }
		public double Tax { get; set; }
		public double OtherTax { get; set; }
	}
}
