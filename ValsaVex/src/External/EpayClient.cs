/*
 * Sends epay purchase, refund and cancel requests for an invoice's sale lines to an epay host and
 * stores the results on the matching sale detail rows. A caller must first run Load or TryLoad
 * with a branch code, which sets uri, branch and config; every request method throws
 * InvalidOperationException until all three are set. Process walks the invoice's epay lines, picks
 * Purchase, Cancel or Refund for each, turns exceptions into result code 999 responses, then
 * passes all responses to Save in one batch. GetReceipts later reads the stored receipt lines
 * back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Web.SessionState;
using ValsaVex.Db;
using ValsaVex.External.Epay;
using ValsaVex.External.Epay.Entity;
using Authorization = ValsaVex.External.Epay.Entity.Authorization;
using ValsaVex.Maintenance.Data;
using ValsaVex.Sales;
using ValsaVex.Security;
using System.Configuration;

namespace ValsaVex.External
{
	public class EpayClient
	{
		/// <summary>
		/// App settings key whose value Load parses into the epay host address.
		/// </summary>
		const string AppSettingsName = "Epay.Url";
		/// <summary>
		/// uri, branch and config are set by Load and cleared together by TryLoad on failure; each
		/// request method checks all three before sending.
		/// </summary>
		Uri uri;
		Branch branch;
		EpayConfig config;
		/// <summary>
		/// Writes the audit entry that Process records for each purchase, cancel or refund.
		/// </summary>
		Auditor auditor;

		public EpayClient()
		{
			auditor = new Auditor();
		}

		/// <summary>
		/// Setting Uri, Branch or Config directly bypasses the checks Load performs.
		/// </summary>
		public Uri Uri
		{
			get
			{
				return uri;
			}
			set
			{
				uri = value;
			}
		}

		public Branch Branch
		{
			get
			{
				return branch;
			}
			set
			{
				branch = value;
			}
		}

		public EpayConfig Config
		{
			get
			{
				return config;
			}
			set
			{
				config = value;
			}
		}

		/// <summary>
		/// Plain concatenation with no separator: invoice 1234 with pan "789" gives "1234789"; with
		/// an empty pan and sale id 56 it gives "123456".
		/// </summary>
		public static string GenerateTransactionId(int invoiceNo, string epayPanId, int saleID)
		{
			if (string.IsNullOrEmpty(epayPanId))
				return invoiceNo.ToString() + saleID;
			return invoiceNo.ToString() + epayPanId;
		}

		/// <summary>
		/// Sends an Automatic-mode cancel that points at an earlier transaction; isHostTransId
		/// chooses whether transReferenceId is read as a host-assigned or a client-generated id.
		/// Empty strings are rejected like nulls.
		/// </summary>
		public Response Cancel(string clientTransactionId, string transReferenceId, string shopId, bool isHostTransId = true)
		{
			if (string.IsNullOrEmpty(transReferenceId))
				throw new ArgumentNullException("transReferenceId");
			if (string.IsNullOrEmpty(clientTransactionId))
				throw new ArgumentNullException("clientTransactionId");
			if (uri == null || branch == null || config == null)
				throw new InvalidOperationException("Please choose a branch code and use Load() to load epay configuration");
			var request = new Request();
			request.Mode = TransactionMode.Automatic;
			request.Type = TransactionType.Cancel;
			request.Authorization = new Authorization(config.Username, config.Password);
			request.TerminalId = config.TerminalId;
			request.TransactionId = clientTransactionId;
			request.ShopId = shopId;
			// Process passes false here, so the reference is its own generated id rather than an
			// id the host returned.
			request.TransReference = new TransReference
					{
						Type = isHostTransId ? TransReferenceType.Host : TransReferenceType.Client,
						TransactionId = transReferenceId,
					};
			Response response;
			// A new connection is opened for each request and disposed by the using block even
			// when Send throws.
			using (var connection = new UpConnection(uri))
			{
				connection.Open();
				response = connection.Send(request);
			}
			return response;
		}

		/// <summary>
		/// Builds one receipt per sale detail of the invoice that has a stored epay transaction id;
		/// invoice 0 is rejected. Lines are split back on CRLF, and both arrays start empty so a
		/// receipt never has null lines.
		/// </summary>
		public List<Receipt> GetReceipts(int invoiceNo)
		{
			if (invoiceNo == 0)
				throw new ArgumentNullException("invoiceNo");
			var receipts = new List<Receipt>();
			using (var cpDataContext = DbFactory.Instance.CreateClientDataContext<CpContext>())
			{
				var details = (from d in cpDataContext.SaleDetails
							   where d.Invoice == invoiceNo && d.EpayTransId != null && d.EpayTransId != string.Empty
							   select d).ToList();
				foreach (var detail in details)
				{
					Receipt receipt = new Receipt();
					receipt.CustomerLines = new string[] { };
					receipt.MerchantLines = new string[] { };
					receipt.SaleDetailsCode = detail.Code;
					if (!string.IsNullOrEmpty(detail.EpayCustomerReceiptLines))
						receipt.CustomerLines = detail.EpayCustomerReceiptLines.Split(new string[] { "\r\n" }, StringSplitOptions.None);
					if (!string.IsNullOrEmpty(detail.EpayMerchantReceiptLines))
						receipt.MerchantLines = detail.EpayMerchantReceiptLines.Split(new string[] { "\r\n" }, StringSplitOptions.None);
					// A new SalesManager is created for every detail row.
					ValsaVex.Sales.SalesManager manager = new SalesManager();
					bool isEpay = manager.IsEpayInvoiceDetail(detail.Code);
					// Logo lookup chain: the detail's AccBarcode finds an AccTypeLists row, its
					// Cat2 matches an AccCat2 description, and that row's non-blank EpayLocalImg
					// becomes the logo path; a miss at any step leaves the path unset.
					if (isEpay && detail.AccBarcode != null)
					{

						var objAccTYPElist = cpDataContext.AccTypeLists.Where(x => x.AccBarcode.Equals(detail.AccBarcode)).FirstOrDefault();
						if (objAccTYPElist != null)
						{
							var objAccCat2 = cpDataContext.AccCat2.Where(x => x.Description.Equals(objAccTYPElist.Cat2)).FirstOrDefault();
							if (objAccCat2 != null && !string.IsNullOrWhiteSpace(objAccCat2.EpayLocalImg))
							{
								receipt.EpayLogoPath = objAccCat2.EpayLocalImg;
							}
						}
					}

					receipts.Add(receipt);
				}
			}
			return receipts;
		}

		/// <summary>
		/// Validates and loads branch settings in order: branch code, branch record, host url, then
		/// username, password and terminal id. Each failing check throws, and config is assigned
		/// only after every check passes.
		/// </summary>
		public void Load(string branchCode)
		{
			ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(branchCode, "branchCode is null or empty");
			// branch and uri are assigned before the later checks, so a failed Load can leave them
			// set; TryLoad clears them.
			branch = new ValsaVexManager().GetBranch(branchCode);
			ExtensionMethods.ThrowIfNull<ArgumentException>(branch, "invalid branchCode");
			uri = new Uri(ConfigurationManager.AppSettings[AppSettingsName]);
			ExtensionMethods.ThrowIfNull<EpayException>(uri, "missing epay url");
			// The epay settings are built from the branch code and attached to the branch record.
			branch.EpayConfig = new EpayConfig(branchCode);
			ExtensionMethods.ThrowIfNull<EpayException>(branch.EpayConfig, "missing epay credentials");
			ExtensionMethods.ThrowIfNullOrEmpty<EpayException>(branch.EpayConfig.Username, "missing epay username");
			ExtensionMethods.ThrowIfNullOrEmpty<EpayException>(branch.EpayConfig.Password, "missing epay password");
			ExtensionMethods.ThrowIfNullOrEmpty<EpayException>(branch.EpayConfig.TerminalId, "missing epay terminal id");
			config = branch.EpayConfig;
		}

		/// <summary>
		/// Returns an HTML string of failure messages for the invoice's epay lines, or an empty
		/// string when none failed. Invoice 0 is rejected and Load must have succeeded.
		/// </summary>
		public string Process(int invoiceNo, HttpSessionState session, TransactionType transactionType = TransactionType.Sale)
		{
			if (invoiceNo == 0)
				throw new ArgumentNullException("invoiceNo");
			if (uri == null || branch == null || config == null)
				throw new InvalidOperationException("Please choose a branch code and use Load() to load epay configuration");
			string epayTransactionId = string.Empty;
			string epayPanId = string.Empty;
			SalesManager salesManager = new SalesManager();
			var transactions = new List<KeyValuePair<int, Response>>();
			var allPaymentExceptions = new List<KeyValuePair<int, Response>>();
			var messages = new List<string>();
			var details = salesManager.GetInvoiceDetailsForEpay(invoiceNo, true);
			foreach (var item in details)
			{
				// A negative unit price marks a refund line; the earlier host transaction id and
				// pan are looked up for it instead of using the line's own pan.
				bool refund = item.UnitSalePrice < 0;
				if (refund)
				{
					epayTransactionId = salesManager.GetEpayTransactionIdForRefund(item.Id);
					epayPanId = salesManager.GetEpayPanIdForRefund(item.Id);
				}
				else
				{
					epayPanId = item.EpayPan;
				}
				// The same generated id is used for the request, for the timeout cancel and for
				// the message when the host returns no id.
				var detailTransactionId = GenerateTransactionId(invoiceNo, epayPanId, item.Id);
				Response response = null;
				if (!refund)
				{
					try
					{
						// Cancel sends the invoice number as the client transaction id and the
						// generated id as a client-type reference.
						switch (transactionType)
						{
							case TransactionType.Cancel:
								response = Cancel(invoiceNo.ToString(), detailTransactionId, item.BranchCode, false);
								auditor.Log("UPDATE", "Sale-->Epay Cancel", string.Format("{0},{1},{2},{3},{4},{5}", invoiceNo, transactionType.ToString(), item.ProductCode, item.ProductName, epayPanId, string.Join(" ", response.Receipt.MerchantLines)), "Automatic", User.Create(session));
								break;
							default:
								// Purchase gets the positive sale price and the line's epay
								// product, sale location and rep.
								response = Purchase(item.ProductCode, item.UnitSalePrice, detailTransactionId, item.BranchCode, epayPanId, item.EpayProductID, item.SaleLocation, item.SaleRep);
								auditor.Log("UPDATE", "Sale-->Epay Purchase", string.Format("{0},{1},{2},{3},{4},{5}", invoiceNo, transactionType.ToString(), item.ProductCode, item.ProductName, epayPanId, string.Join(" ", response.Receipt.MerchantLines)), "Automatic", User.Create(session));
								break;
						}
					}
					catch (Exception ex) //Timeout
					{
						// On a timeout a failure response is built with code 999, customer receipt
						// lines saying the transaction was not processed, and the generated id as
						// host id so Save stores it. A cancel of that id is then attempted; if the
						// cancel throws, it is only audited.
						if (ex is System.Net.WebException
									 && ((WebException)ex).Status == WebExceptionStatus.Timeout)
						{
							if (response == null)
								response = new Response();
							response.ResultCode = 999;
							response.ResultText = ex.Message;
							if (response.Receipt == null)
								response.Receipt = new Receipt();
							response.Receipt.CustomerLines = new string[] {"This transaction has not been processed",
							string.Format("ValsaVex TXN ID: {0}", detailTransactionId),
							string.Format("POS Date: {0}", DateTime.Now.ToString("dd/MM/yyyy")),
							string.Format("POS Time: {0}", DateTime.Now.ToString("HH:mm:ss")),
							"Supplier ID",
							"Error Message", 
							ex.Message.ToUpper()};
							response.Receipt.MerchantLines = new string[] { };
							response.HostTransactionId = detailTransactionId;
							try
							{
								var cancelResponse = Cancel(invoiceNo.ToString(), detailTransactionId, item.BranchCode, false);
								auditor.Log("UPDATE", "Sale-->Epay Timeout Cancel", string.Format("{0},{1},{2},{3},{4},Epay Result Text:{5}, Epay Host Transaction ID:{6}", invoiceNo, "Timeout Cancel", item.ProductCode, item.ProductName, epayPanId, cancelResponse.ResultText, cancelResponse.HostTransactionId), "Automatic", User.Create(session));
							}
							catch (Exception cancelEx)
							{
								auditor.Log("UPDATE", "Sale-->Epay Timeout Cancel", string.Format("{0},{1},{2},{3},{4},Epay Result Text:{5}", invoiceNo, "Timeout Cancel Failed", item.ProductCode, item.ProductName, epayPanId, cancelEx.Message), "Automatic", User.Create(session));
							}
						}
						else if (response == null)
						{
							response = new Response();
							response.ResultCode = 999;
							response.ResultText = ex.Message;
						}
					}
				}
				else
				{
					// A refund is sent only when the earlier host transaction id was found;
					// otherwise response stays null and the line is skipped.
					if (!string.IsNullOrEmpty(epayTransactionId))
					{ //by using epay host transaction id
						try
						{
							response = Refund(epayTransactionId, item.ProductCode, item.UnitSalePrice * -1, detailTransactionId, item.BranchCode, epayPanId, item.EpayProductID, item.SaleLocation, item.SaleRep);
							auditor.Log("UPDATE", "Sale-->Epay Refund", string.Format("{0},{1},{2},{3},{4},{5}", invoiceNo, "Refund", item.ProductCode, item.ProductName, epayPanId, string.Join(" ", response.Receipt.MerchantLines)), "Automatic", User.Create(session));
						}
						catch (Exception ex)
						{
							if (response == null)
							{
								response = new Response();
								response.ResultCode = 999;
								response.ResultText = ex.Message;
							}
						}
					}
				}
				// A line with no response is neither saved nor reported as failed.
				if (response != null)
				{
					if (response.ResultCode != 0)
					{
						if (!refund)
						{
							allPaymentExceptions.Add(new KeyValuePair<int, Response>(item.Id, response));
							// Shows the host's transaction id when present, otherwise the
							// generated id.
							messages.Add(string.Format("{0} activation failed.<br>{1}.<br>Transaction Id:{2}", item.ProductName, response.ResultText, (string.IsNullOrEmpty(response.HostTransactionId) ? detailTransactionId : response.HostTransactionId)));
						}
						else
						{
							allPaymentExceptions.Add(new KeyValuePair<int, Response>(item.Id, response));
							messages.Add(string.Format("{0} cancellation failed.<br>{1}.<br>Transaction Id:{2}", item.ProductName, response.ResultText, (string.IsNullOrEmpty(response.HostTransactionId) ? detailTransactionId : response.HostTransactionId)));
						}
					}
					// Successful and failed responses are both saved, so failures are recorded
					// with EpayActived false.
					transactions.Add(new KeyValuePair<int, Response>(item.Id, response));
				}
			}
			// All lines are written in one Save call after every request has run.
			Save(transactions);
			// Each message is wrapped in a red list item and the items are joined with no
			// separator.
			for (int i = 0; i < messages.Count; i++)
				messages[i] = string.Format("<li style='font-size:15px;color:Red;'>{0}</li>", messages[i]);
			return string.Join("", messages);
		}

		/// <summary>
		/// Sends a Direct-mode sale in AUD. Without a pan the productId identifies the product;
		/// with a pan a card is attached and epayProductID, shopID and cashier replace the product
		/// id and shop id.
		/// </summary>
		public Response Purchase(string productId, decimal price, string transactionId, string shopId, string epayPan = "", string epayProductID = "", string shopID = "", string cashier = "")
		{
			if (string.IsNullOrEmpty(productId))
				throw new ArgumentNullException("productId");
			if (string.IsNullOrEmpty(transactionId))
				throw new ArgumentNullException("transactionId");
			if (uri == null || branch == null || config == null)
				throw new InvalidOperationException("Please choose a branch code and use Load() to load epay configuration");
			var request = new Request();
			request.Mode = TransactionMode.Direct;
			request.Type = TransactionType.Sale;
			request.Authorization = new Authorization(config.Username, config.Password);
			request.TerminalId = config.TerminalId;
			request.Currency = "AUD";
			// Amount is sent in cents and the cast truncates: 12.345 becomes 1234.
			request.Amount = (int)(price * 100);
			request.Receipt = new Receipt();
			request.TransactionId = transactionId;
			request.ShopId = shopId;
			if (string.IsNullOrWhiteSpace(epayPan))
			{
				request.ProductId = productId;
			}
			else
			{
				request.Card = new Card(epayPan);
				request.ProductId = epayProductID;
				request.ShopId = shopID;
				request.Cashier = cashier;
			}
			Response response = null;
			using (var connection = new UpConnection(uri))
			{
				connection.Open();
				response = connection.Send(request);
			}
			return response;
		}

		/// <summary>
		/// Sends a Manual-mode cancel that carries an amount and references the earlier host
		/// transaction id. The price should be positive; Process negates the line's negative price,
		/// so -20.00 is sent as 2000 cents. The pan rules match Purchase.
		/// </summary>
		public Response Refund(string epayTransactionId, string productId, decimal price, string transactionId, string shopId, string epayPan = "", string epayProductID = "", string shopID = "", string cashier = "")
		{
			if (string.IsNullOrEmpty(epayTransactionId))
				throw new ArgumentNullException("epayTransactionId");
			if (string.IsNullOrEmpty(productId))
				throw new ArgumentNullException("productId");
			if (string.IsNullOrEmpty(transactionId))
				throw new ArgumentNullException("transactionId");
			if (uri == null || branch == null || config == null)
				throw new InvalidOperationException("Please choose a branch code and use Load() to load epay configuration");
			var request = new Request();
			request.Mode = TransactionMode.Manual;
			request.Type = TransactionType.Cancel;
			request.Authorization = new Authorization(config.Username, config.Password);
			request.TerminalId = config.TerminalId;
			request.Currency = "AUD";
			request.Amount = (int)(price * 100);
			request.Receipt = new Receipt();
			request.TransactionId = transactionId;
			request.TransReference = new TransReference
											{
												Type = TransReferenceType.Host, //try to cancel based on HOST transaction ID
												TransactionId = epayTransactionId,
											};
			request.ShopId = shopId;
			if (string.IsNullOrWhiteSpace(epayPan))
			{
				request.ProductId = productId;
			}
			else
			{
				request.Card = new Card(epayPan);
				request.ProductId = epayProductID;
				request.ShopId = shopID;
				request.Cashier = cashier;
			}
			Response response;
			using (var connection = new UpConnection(uri))
			{
				connection.Open();
				response = connection.Send(request);
			}
			return response;
		}

		/// <summary>
		/// Runs Load and, on any exception, clears uri, branch and config so a partial load cannot
		/// be used, then returns false.
		/// </summary>
		public bool TryLoad(string branchCode)
		{
			try
			{
				Load(branchCode);
			}
			catch (Exception)
			{
				uri = null;
				branch = null;
				config = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// True only when no sale detail of the invoice has a stored epay transaction id; invoice 0
		/// throws through GetReceipts.
		/// </summary>
		protected bool IsValid(int invoiceNo)
		{
			var receipts = GetReceipts(invoiceNo);
			if (receipts.Count > 0)
				return false;
			return true;
		}

		/// <summary>
		/// Writes each response onto its sale detail row through one data context and commits with
		/// a single SubmitChanges. Rows that are not found are skipped.
		/// </summary>
		protected void Save(List<KeyValuePair<int, Response>> transactions)
		{
			char[] lineDelimiter = { '\r', '\n' };
			using (var cpDataContext = DbFactory.Instance.CreateClientDataContext<CpContext>())
			{
				foreach (var d in transactions)
				{
					int detailCode = d.Key;
					var response = d.Value;
					var detail = cpDataContext.SaleDetails.FirstOrDefault(x => x.Code == detailCode);
					if (detail != null)
					{
						// Overwritten even when the response carries no host id.
						detail.EpayTransId = response.HostTransactionId;
						// Voucher serial and PIN are changed only when the host returned
						// credentials.
						if (response.PinCredentials != null)
						{
							detail.EpayVoucherSerial = response.PinCredentials.Serial;
							detail.EpayPIN = response.PinCredentials.Pin;							
						}

						// Receipt lines are joined using the CR and LF delimiters; GetReceipts
						// splits them on CRLF.
						if (response.Receipt != null && response.Receipt.MerchantLines != null)
						{
							detail.EpayMerchantReceiptLines = response.Receipt.MerchantLines.Implode(lineDelimiter);
						}

						if (response.Receipt != null && response.Receipt.CustomerLines != null)
						{
							detail.EpayCustomerReceiptLines = response.Receipt.CustomerLines.Implode(lineDelimiter);
						}

						// Only result code 0 marks the line as activated.
						if (response.ResultCode == 0)
						{
							detail.EpayActived = true;
						}
						else
						{
							detail.EpayActived = false;
						}
					}
				}
				cpDataContext.SubmitChanges();
			}
		}
	}
}
