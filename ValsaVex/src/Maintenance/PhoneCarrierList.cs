/*
 * Loads carrier records from the client database by name and copies them onto carrier objects in
 * memory, either passed directly or reached through invoices and their detail lines. Invoices
 * flatten into details, and details reduce to the carriers on phone-plan sale lines, so each
 * overload feeds into the next. All reads use one lazily created data context and repository,
 * inside no-lock transactions.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;
using ValsaVex.Sales;

namespace ValsaVex.Maintenance
{
	public class PhoneCarrierList
	{
		private DataContext _context;

		/// <summary>
		/// Created on first use unless a context was assigned beforehand; the repository below uses
		/// whichever context exists when it is first built.
		/// </summary>
		internal DataContext Context
		{
			get
			{
				if ( _context == null )
				{
					_context = DbFactory.Instance.CreateClientDataContext();
				}

				return _context;
			}
			set { _context = value; }
		}

		private DbRepository<Carriers> _carrierRepository;

		private DbRepository<Carriers> CarrierRepository
		{
			get { return _carrierRepository ?? (_carrierRepository = new DbRepository<Carriers>( Context )); }
		}

		public IList<PhoneCarrier> GetAllByNames(IEnumerable<string> names)
		{
			// An empty name list returns an empty list without touching the database.
			if ( names.IsNullOrEmpty() )
			{
				return new List<PhoneCarrier>();
			}

			using ( DataManager.CreateNoLockTransaction() )
			{
				return CarrierRepository.SelectAllOf(
					CarriersSelector.CreatePhoneCarrier(),
					CarriersPredicate.NamesAre( names ) );
			}
		}

		public bool IsPaymentSetup()
		{
			using ( DataManager.CreateNoLockTransaction() )
			{
				if ( CarrierRepository.Count( CarriersPredicate.PaymentIsSet( true ) ) > 0 )
				{
					return true;
				}
			}

			return false;
		}

		public void LoadPhoneCarrier(IList<Invoice> invoices)
		{
			invoices.ThrowIfNull<ArgumentNullException>( "invoices" );
			// A null list throws just above, while an empty one simply returns.
			if ( invoices.IsNullOrEmpty() )
			{
				return;
			}

			var details = invoices.SelectMany( d => d.Details )
				.ToList();

			LoadPhoneCarrier( details );
		}

		public void LoadPhoneCarrier(IList<InvoiceDetail> details)
		{
			details.ThrowIfNull<ArgumentNullException>( "details" );
			if ( details.IsNullOrEmpty() )
			{
				return;
			}

			var carriers = details.Where( InvoiceDetailFunc.IsPhonePlanSale )
				                  .Select( InvoiceDetailFunc.GetPhoneCarrier )
				                  .ToList();
			// Carriers are loaded first so the AccountReference check below sees the values copied
			// from the database.
			LoadPhoneCarrier( carriers );

			var accountListing = details.Where( InvoiceDetailFunc.IsPhonePlanSale ) // 辨识为号卡
				.Where( d => InvoiceDetailFunc.GetPhoneCarrier( d ) != null && string.IsNullOrEmpty( InvoiceDetailFunc.GetPhoneCarrier( d ).AccountReference ) ) // 找到 carrier 中没有保存 accountReference 的值
				.ToList();
			// Detail lines whose carrier still has no AccountReference after loading are handed on
			// to have one set.
			if ( accountListing != null && accountListing.Count > 0 )
			{
				var saleInvoiceListing = new SaleInvoiceList();
				saleInvoiceListing.SetExtractedAccountReferenceForCarrierAdjustments( accountListing );
			}
		}

		public void LoadPhoneCarrier(IList<PhoneCarrier> carriers)
		{
			carriers.ThrowIfNull<ArgumentNullException>( "carriers" );
			if ( carriers.IsNullOrEmpty() )
			{
				return;
			}

			var names = carriers.Select( d => d.Name )
				.Distinct()
				.ToList();
			if ( names.IsNullOrEmpty() )
			{
				return;
			}

			// Keys are trimmed and lower-cased, and ToDictionary throws if two returned rows share
			// such a key.
			var fromDb = GetAllByNames( names )
				.ToDictionary( d => d.Name.TrimAndLower(), d => d );

			int count = carriers.Count;
			for ( int i = 0; i < count; i++ )
			{
				var carrier = carriers[i];
				// The same normalisation makes a carrier named " Alpha " match a row whose key is
				// "alpha"; carriers with no match are left unchanged.
				var name = carrier.Name.TrimAndLower();
				if ( fromDb.ContainsKey( name ) )
				{
					var dataInDb = fromDb[name];
					// Each carrier object is updated in place, so any other holder of that
					// reference sees the copied data.
					carrier.CopyFrom( dataInDb );
				}
			}
		}
	}
}
