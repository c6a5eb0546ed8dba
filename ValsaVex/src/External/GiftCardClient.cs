/*
 * Runs gift card operations for a product sale against a remote HTTP endpoint and writes an audit
 * entry for each outcome. Load reads the endpoint, credentials, AIIC and timeout from app settings
 * into instance fields, and it must succeed before Process is called. Process looks up the
 * product's name and price by barcode and the branch's dealer code, checks its inputs, and then
 * hands off by request type to Purchase, DeleteSale, RefundSale or DeleteRefund. The three
 * reversal paths first post a CheckBalance request and send the real request only when the card
 * balance matches what they expect. If a dispatched call throws, Process records the error on the
 * response, and for a Load it also posts an Undo that references the failed transaction id.
 */
using ValsaVex.External.GiftCard.Entity;
using ValsaVex.Security;
using System;
using System.Linq;
using System.Configuration;
using System.Web.SessionState;

namespace ValsaVex.External
{
    /// <summary>
    /// Holds connection settings and per-call state in instance fields. Load fills them once, and
    /// each Process call overwrites CATI with the current branch's dealer code, so one instance
    /// serves one call at a time.
    /// </summary>
    public class GiftCardClient
    {

        /// <summary>
        /// The constants below are keys into the appSettings section and are read only by Load.
        /// </summary>
        private const String AppSettingsName_Uri = "ElteraGiftCard.Url";

        private const String AppSettingsName_UserName = "ElteraGiftCard.UserName";

        private const String AppSettingsName_Password = "ElteraGiftCard.Password";

        private const String AppSettingsName_AIIC = "ElteraGiftCard.AIIC";

        /// <summary>
        /// The setting is in milliseconds, because the value ends up in WebRequest.Timeout. If it
        /// is missing or not an integer, Load falls back to 30000, which is 30 seconds.
        /// </summary>
        private const String AppSettingsName_TimeOut = "ElteraGiftCardTimeOut";
        
        /// <summary>
        /// These stay null until Load assigns them. Every request builder below reads them
        /// directly.
        /// </summary>
        Uri uri;
        String username;
        String password;

        /// <summary>
        /// AIIC comes from config, CATI is set by Process from the dealer code, and CAIC is set to
        /// "1" by Load. All three are copied into every request.
        /// </summary>
        String AIIC;
        String CATI;
        String CAIC;
        int Timeout;
        /// <summary>
        /// The auditor is created once per client and shared by all audit calls in Process.
        /// </summary>
        Auditor auditor;

        public GiftCardClient()
        {
            this.auditor = new Auditor();
        }

        /// <summary>
        /// Returns an empty string on success and the exception message on failure, so callers test
        /// the result's length instead of catching. Settings are read in order and the first
        /// failure stops the rest. For example, a missing password leaves AIIC, Timeout and CAIC
        /// unassigned, while uri and username keep the values they were already given.
        /// </summary>
        public String Load()
        {
            String err = "";
            try
            {
                // The Uri constructor throws on a missing or malformed URL setting. In either case
                // that exception's message is what Load returns.
                uri = new Uri((String)ConfigurationManager.AppSettings[AppSettingsName_Uri]);
                uri.ThrowIfNull<GiftCardException>("missing Gift card url");

                username = (String)ConfigurationManager.AppSettings[AppSettingsName_UserName];
                username.ThrowIfNull<GiftCardException>("missing Gift card user name");

                password = (String)ConfigurationManager.AppSettings[AppSettingsName_Password];
                password.ThrowIfNull<GiftCardException>("missing Gift card Password");

                AIIC = (String)ConfigurationManager.AppSettings[AppSettingsName_AIIC];
                AIIC.ThrowIfNull<GiftCardException>("missing Gift card AIIC");
                String loadTimeOut = (String)ConfigurationManager.AppSettings[AppSettingsName_TimeOut];
                // When TryParse fails it writes 0 into Timeout, so the assignment below is what
                // restores the default. An input such as "abc" therefore ends with 30000.
                if (loadTimeOut == null || !int.TryParse(loadTimeOut, out this.Timeout))
                {
                    this.Timeout = 30000;
                }

                // Fixed value, sent unchanged as CAIC in every request.
                CAIC = "1";
            }
            catch (Exception ex)
            {
                err = ex.Message;

            }
            return err;
        }

        /// <summary>
        /// Runs the whole operation for one card. The steps are: product lookup by barcode,
        /// dealer-code lookup by branch, input checks, price rounding, dispatch, exception
        /// handling, and then a display message. Validation failures return early with only
        /// responseError set, and nothing is audited for them. The session is used only to identify
        /// the user in the audit entries. PinNo is passed to the three reversal paths.
        /// </summary>
        public GiftCardResponse Process(
                                        String giftCardNo,
                                        String accBarcode,
                                        String branchCode,
                                        HttpSessionState session,
                                        RequestType oRequestType = RequestType.Load,
            String PinNo="")
        {
            String productName = ""; String productPrice = "";
            // getProductDetails reports failure through a non-empty return string rather than by
            // throwing. On failure the out values stay empty.
            String err = this.getProductDetails(accBarcode, out productName, out productPrice);
            if (err.Length > 0)
            {
                return new GiftCardResponse() { responseError = err };
            }

            ValsaVexManager mgr = new ValsaVexManager();
            Branch br = mgr.GetBranch(branchCode);
            // The branch must exist and have a dealer code that is not blank. A code made only of
            // spaces is rejected.
            if (br == null || br.DealerCode == null || br.DealerCode.Trim().Length == 0)
            {
                return new GiftCardResponse() { responseError = "Dealer code not found. Can't continue." };
            }
            String shopId = br.DealerCode;
            // Stored on the instance because the request builders read CATI from the field, not
            // from a parameter.
            this.CATI = shopId;

            // Each call gets two new GUIDs. transactionId is sent as viiTranId and externalRefNo
            // as ExternalReference. Both balance-check-and-act paths reuse the same pair for their
            // two requests.
            String transactionId = Guid.NewGuid().ToString();
            String externalRefNo = Guid.NewGuid().ToString();
            decimal price = default(decimal);
            // giftCardNo must not be null, because Length is read directly. An empty number
            // returns the error below.
            if (giftCardNo.Length == 0)
            {
                return new GiftCardResponse() { responseError = "Card Number not provided, can't continue." };
            }
            else if (productPrice.Length == 0 || !decimal.TryParse(productPrice, out price))
            {
                return new GiftCardResponse() { responseError = "Invalid Product value." };
            }
            else if (uri == null || username.Trim().Length == 0 || password.Trim().Length == 0 || AIIC.Trim().Length == 0 || CATI.Trim().Length == 0)
            {
                return new GiftCardResponse() { responseError = "One of the required input is not available for processing. Can't continue." };
            }

            // Rounds the price to two decimals through a formatted string, which also fixes its
            // scale. For example, 9.999 becomes "10.00" and then 10.00, so Amount =
            // price.ToString() sends "10.00". Both formatting and parsing use the current culture.
            price = Convert.ToDecimal(String.Format("{0:0.00}", price));
            // Starts with an empty response so the catch block and the message step below always
            // have an object to work on.
            GiftCardResponse response = new GiftCardResponse();

            try
            {
                // Only Load, CancelLoad, Refund and CancelRefund have cases. Any other request
                // type skips dispatch, and the empty response from above continues to the message
                // step.
                switch (oRequestType)
                {

                    case RequestType.Load:
                        response = Purchase(
                                  price,
                                  transactionId,
                                  shopId,
                                  giftCardNo,
                                  externalRefNo);

                        // A result counts as a success only when ResponseCode is exactly "0" and
                        // both error strings are empty. Either way, the audit entry stores the
                        // product, price, card number and raw response XML.
                        if (response.ResponseCode != "0" || response.responseErrDescription.Length > 0 || response.responseError.Length > 0)
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Purchase", string.Format("TransType={0},TransResult=Fail,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));


                        }
                        else
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Purchase", string.Format("TransType={0},TransResult=Success,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));

                        }


                        break;

                    case RequestType.CancelLoad:
                        // Checks that the card balance equals the price before it sends
                        // CancelLoad.
                        response = DeleteSale(
                                  price,
                                  transactionId,
                                  shopId,
                                  giftCardNo,
                                  externalRefNo,
                                  PinNo,
                                   productName
                            );

                        // Uses the same success test as the Load case, under a separate audit
                        // label.
                        if (response.ResponseCode != "0" || response.responseErrDescription.Length > 0 || response.responseError.Length > 0)
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Purchase Deletion", string.Format("TransType={0},TransResult=Fail,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));


                        }
                        else
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Purchase Deletion", string.Format("TransType={0},TransResult=Success,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));

                        }
                        break;

                    case RequestType.Refund:

                        // Checks that the card balance equals the price before it sends Refund.
                        response = RefundSale(
                                 price,
                                 transactionId,
                                 shopId,
                                 giftCardNo,
                                 externalRefNo,
                                 PinNo,
                                  productName
                           );
                        if (response.ResponseCode != "0" || response.responseErrDescription.Length > 0 || response.responseError.Length > 0)
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Purchase Refund", string.Format("TransType={0},TransResult=Fail,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));


                        }
                        else
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Purchase Refund", string.Format("TransType={0},TransResult=Success,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));

                        }


                        break;

                    case RequestType.CancelRefund:


                        // Checks that the card balance is zero before it sends CancelRefund.
                        response = DeleteRefund(
                                 price,
                                 transactionId,
                                 shopId,
                                 giftCardNo,
                                 externalRefNo,
                                 PinNo,
                                  productName
                           );
                        if (response.ResponseCode != "0" || response.responseErrDescription.Length > 0 || response.responseError.Length > 0)
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Refund Deletion", string.Format("TransType={0},TransResult=Fail,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));


                        }
                        else
                        {
                            this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Refund Deletion", string.Format("TransType={0},TransResult=Success,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", oRequestType.ToString(), accBarcode, productName, price, giftCardNo, response.responseXML), "Automatic", User.Create(session));

                        }


                        break;
                }
            }
            catch (Exception ex)
            {
                // If the exception came from the audit call, response already holds the server's
                // reply. If it came from the request itself, response is still the empty object.
                // In both cases the exception message and the failed transaction id are recorded
                // on it.
                if (response == null)
                {
                    response = new GiftCardResponse();
                }
                response.responseError = ex.Message;
                response.viiTranId = transactionId;
                // regardless this is failed     
                String oldTransactionId = transactionId;
                // From here on, transactionId is a new id. The undo request carries it, and the
                // display message built below shows it, while response.viiTranId keeps the failed
                // one.
                transactionId = Guid.NewGuid().ToString();

                // Only a failed Load is undone. Setting responseErrDescription here means the
                // message step below leaves it alone. An exception thrown by the undo call itself
                // is not caught here and propagates out of Process.
                if (oRequestType == RequestType.Load)
                {
                    // regardless this is failed     
                    GiftCardResponse response1 = UndoFailedTransaction(
                        transactionId, shopId, giftCardNo, oldTransactionId
                        );

                    response.responseErrDescription =
                        string.Format("Gift Card activation failed for Card No '{0}', against product sale of '{1}({2})', having Product value of '{3}'. Error Desc:{4}",
                         giftCardNo,
                         productName,
                         accBarcode,
                         price,
                         ex.Message);
                    // This entry is always labelled as a failure, whatever the undo returned. It
                    // stores the undo response XML, not the original response.
                    this.auditor.Log("UPDATE", "Sale-->Eltera Gift Card Timeout Undo", string.Format("TransType={0},,TransResult=Fail,ProdCode={1},ProdName={2},ProdValue={3},GiftCardNo={4},XMLResponse={5}", "Timeout Cancel", accBarcode, productName, price, giftCardNo, response1.responseXML), "Automatic", User.Create(session));
                }


            }
            // Picks the wording for the display message. Refund has no case of its own, so the
            // default produces the enum name "Refund".
            String err2Display = "";
            switch (oRequestType)
            {
                case RequestType.Load:
                    err2Display = "activation failed";
                    break;
                case RequestType.CancelLoad:
                    err2Display = "unload failed";
                    break;
                case RequestType.CheckBalance:
                    err2Display = "balance check failed";
                    break;
                case RequestType.CancelRefund:
                    err2Display = "delete refund failed";
                    break;
                default:
                    err2Display = oRequestType.ToString();
                    break;
            }

            // A message already set by a request path or the catch block is kept. Otherwise
            // responseError takes priority over the server's ResponseMessage. For example, a
            // failed Load of product "X" gives "X activation failed, for Card No:…<br/>with
            // Transaction Id:…<br/>Error: …", which uses HTML line breaks for display.
            if (response.responseErrDescription.Length == 0)
            {
                if (response.responseError.Trim().Length > 0)
                {
                    response.responseErrDescription =
                       string.Format("{0} {1}, for Card No:{2}<br/>with Transaction Id:{3}<br/>Error: {4}", productName, err2Display, giftCardNo, transactionId, response.responseError);
                }
                else if (response.hasError())
                {
                    response.responseErrDescription =
                     string.Format("{0} {1}, for Card No:{2}<br/>with Transaction Id:{3}<br/>Error: {4}", productName, err2Display, giftCardNo, transactionId, response.ResponseMessage);
                }

            }

            return response;
        }

        /// Check for whether gift card or not
        public Boolean isGiftCard(String barcode)
        {
            // Creates a new inventory manager per call. It uses none of this client's fields, so
            // it does not need Load.
            ValsaVex.Inventory.InventoryDataManager mgr = new Inventory.InventoryDataManager();

            return mgr.isGiftCard(barcode);
        }

        /// <summary>
        /// Posts a CheckBalance request (with the PIN), then sends CancelRefund only when the
        /// parsed balance is exactly zero. An error response from the balance check is returned as
        /// it is. An unparseable or nonzero balance returns that response with an explanatory
        /// responseErrDescription. These requests use a plain WebClient, so the configured Timeout
        /// does not apply.
        /// </summary>
        private GiftCardResponse DeleteRefund(decimal price,
                                      String transactionId,
                                      String dealerCode,
                                      String giftCardNo,
                                String externalRefNo,
                                        String PinNo,
                                        String productName)
        {

            // Process always passes a GUID here, so this guard only matters for other callers.
            if (string.IsNullOrEmpty(transactionId))
                throw new ArgumentNullException("transactionId");

            var request =
                            new GiftCardRequest
                            {
                                RequestType = RequestType.CheckBalance.ToString(),
                                viiUserName = username,
                                viiPassword = password,
                                viiTranId = transactionId,
                                StoreId = dealerCode,
                                AIIC = AIIC,
                                CATI = CATI,
                                CAIC = CAIC,
                                CardNumber = giftCardNo,
                                Amount = price.ToString(),
                                ExternalReference = externalRefNo,
                                PIN = PinNo
                            };

            string responseXml = "";

            using (var wc = new System.Net.WebClient())
            {
                // UploadString POSTs the request's string form and returns the response body.
                // Network failures throw, and Process's catch block handles them.
                responseXml = wc.UploadString(uri.ToString(), request.ToString());
            }

            GiftCardResponse balResponse = GiftCardResponse.getResponseObject(responseXml);
            if (balResponse.hasError())
            {
                return balResponse;
            }

            decimal currBalance = default(decimal);
            // CurrentBalance comes back as text. For example, "0.00" parses to zero and lets the
            // cancel go ahead, while "5.00" produces the message below quoting 5.00.
            if (!decimal.TryParse(balResponse.CurrentBalance, out currBalance))
            {

                balResponse.responseErrDescription = string.Format("{0} refund delete failed, for Card No:{1}<br/>with Transaction Id:{2}<br/>Error: Unable to retrieve card value from server.", productName, giftCardNo, transactionId);

                return balResponse;

            }
            else if (currBalance != decimal.Zero)
            {
                balResponse.responseErrDescription = string.Format("{0} refund delete failed, for Card No:{1}<br/>with Transaction Id:{2}<br/>Error: Balance available on your Card value on server is'{3}' where in we expected it to be 'Zero'.", productName, giftCardNo, transactionId, currBalance);

                return balResponse;

            }
            else
            {
                // Sent with the same transaction id and external reference as the balance check,
                // but without a PIN.
                var request1 =
                new GiftCardRequest
                {
                    RequestType = RequestType.CancelRefund.ToString(),
                    viiUserName = username,
                    viiPassword = password,
                    viiTranId = transactionId,
                    StoreId = dealerCode,
                    AIIC = AIIC,
                    CATI = CATI,
                    CAIC = CAIC,
                    CardNumber = giftCardNo,
                    Amount = price.ToString(),
                    ExternalReference = externalRefNo
                };

                string responseXml1 = "";

                using (var wc = new System.Net.WebClient())
                {
                    responseXml1 = wc.UploadString(uri.ToString(), request1.ToString());
                }


                return GiftCardResponse.getResponseObject(responseXml1);

            }

        }

        /// <summary>
        /// Sends a single Load request through WebClientExtender, so the configured Timeout
        /// applies. A timeout or other failure throws into Process, which then posts an Undo for
        /// this transaction id.
        /// </summary>
        private GiftCardResponse Purchase(decimal price,
                                          String transactionId,
                                          String dealerCode,
                                          String giftCardNo,
                                        String externalRefNo)
        {
            if (string.IsNullOrEmpty(transactionId))
                throw new ArgumentNullException("transactionId");

            var request =
                new GiftCardRequest
                {
                    RequestType = RequestType.Load.ToString(),
                    viiUserName = username,
                    viiPassword = password,
                    viiTranId = transactionId,
                    StoreId = dealerCode,
                    AIIC = AIIC,
                    CATI = CATI,
                    CAIC = CAIC,
                    CardNumber = giftCardNo,
                    Amount = price.ToString(),
                    ExternalReference = externalRefNo
                };

            string responseXml = "";

            using (var wc = new WebClientExtender(this.Timeout))
            {
                responseXml = wc.UploadString(uri.ToString(), request.ToString());
            }

            GiftCardResponse gcr = GiftCardResponse.getResponseObject(responseXml);
            // The comparison ignores case because both sides are lowercased. A server message with
            // this prefix is reported as the card already being active. ResponseMessage must be
            // non-null for this check.
            if (gcr.ResponseMessage.ToLower().StartsWith(
                "Refund Cant Exceed Original Load Amount of".ToLower()))
            {
                gcr.responseErrDescription = "Card already activated. Can't continue";
            }

            return gcr;

        }

        /// <summary>
        /// Posts CheckBalance, then sends CancelLoad only when the balance equals the price.
        /// Decimal equality ignores scale, so a balance of "10" matches a price of 10.00, while
        /// "7.50" against 10.00 returns a mismatch message quoting both values. Earlier failures
        /// return the balance response without sending CancelLoad.
        /// </summary>
        private GiftCardResponse DeleteSale(decimal price,
                                    String transactionId,
                                    String dealerCode,
                                    String giftCardNo,
                                String externalRefNo,
                                        String PinNo,
                                        String productName)
        {

            if (string.IsNullOrEmpty(transactionId))
                throw new ArgumentNullException("transactionId");

            var request =
                            new GiftCardRequest
                            {
                                RequestType = RequestType.CheckBalance.ToString(),
                                viiUserName = username,
                                viiPassword = password,
                                viiTranId = transactionId,
                                StoreId = dealerCode,
                                AIIC = AIIC,
                                CATI = CATI,
                                CAIC = CAIC,
                                CardNumber = giftCardNo,
                                Amount = price.ToString(),
                                ExternalReference = externalRefNo,
                                PIN = PinNo
                            };

            string responseXml = "";

            using (var wc = new System.Net.WebClient())
            {
                responseXml = wc.UploadString(uri.ToString(), request.ToString());
            }

            // Parses the balance reply. If it already reports an error, that error goes back
            // unchanged to Process for auditing and the display message.
            GiftCardResponse balResponse = GiftCardResponse.getResponseObject(responseXml);
            if (balResponse.hasError())
            {
                return balResponse;
            }

            decimal currBalance = default(decimal);
            if (!decimal.TryParse(balResponse.CurrentBalance, out currBalance))
            {

                balResponse.responseErrDescription = string.Format("{0} unload failed, for Card No:{1}<br/>with Transaction Id:{2}<br/>Error: Unable to retrieve card value from server.", productName, giftCardNo, transactionId);

                return balResponse;

            }
            else if (currBalance != price)
            {
                balResponse.responseErrDescription = string.Format("{0} unload failed, for Card No:{1}<br/>with Transaction Id:{2}<br/>Error: Price mismatch between Card value on server, which is'{3}' versus value you are trying to refund, which is '{4}'.", productName, giftCardNo, transactionId, currBalance, price);

                return balResponse;

            }
            else
            {
                // successfull balance so do undo load now
                var request1 =
                new GiftCardRequest
                {
                    RequestType = RequestType.CancelLoad.ToString(),
                    viiUserName = username,
                    viiPassword = password,
                    viiTranId = transactionId,
                    StoreId = dealerCode,
                    AIIC = AIIC,
                    CATI = CATI,
                    CAIC = CAIC,
                    CardNumber = giftCardNo,
                    Amount = price.ToString(),
                    ExternalReference = externalRefNo
                };

                string responseXml1 = "";

                using (var wc = new System.Net.WebClient())
                {
                    responseXml1 = wc.UploadString(uri.ToString(), request1.ToString());
                }


                return GiftCardResponse.getResponseObject(responseXml1);

            }

        }

        /// <summary>
        /// Follows the same pattern as DeleteSale: the balance must equal the price exactly before
        /// the Refund request is sent. The mismatch and parse-failure messages say "refund failed"
        /// instead of "unload failed".
        /// </summary>
        private GiftCardResponse RefundSale(decimal price,
                                    String transactionId,
                                    String dealerCode,
                                    String giftCardNo,
                                String externalRefNo,
                                    String PinNo,
                                        String productName)
        {

            if (string.IsNullOrEmpty(transactionId))
                throw new ArgumentNullException("transactionId");

            var request =
                            new GiftCardRequest
                            {
                                RequestType = RequestType.CheckBalance.ToString(),
                                viiUserName = username,
                                viiPassword = password,
                                viiTranId = transactionId,
                                StoreId = dealerCode,
                                AIIC = AIIC,
                                CATI = CATI,
                                CAIC = CAIC,
                                CardNumber = giftCardNo,
                                Amount = price.ToString(),
                                ExternalReference = externalRefNo,
                                PIN = PinNo
                            };

            string responseXml = "";

            using (var wc = new System.Net.WebClient())
            {
                responseXml = wc.UploadString(uri.ToString(), request.ToString());
            }

            // Any error from the balance check stops the refund and is returned as it is.
            GiftCardResponse balResponse = GiftCardResponse.getResponseObject(responseXml);
            if (balResponse.hasError())
            {
                return balResponse;
            }

            decimal currBalance = default(decimal);
            if (!decimal.TryParse(balResponse.CurrentBalance, out currBalance))
            {

                balResponse.responseErrDescription = string.Format("{0} refund failed, for Card No:{1}<br/>with Transaction Id:{2}<br/>Error: Unable to retrieve card value from server.", productName, giftCardNo, transactionId);

                return balResponse;

            }
            else if (currBalance != price)
            {
                balResponse.responseErrDescription = string.Format("{0} refund failed, for Card No:{1}<br/>with Transaction Id:{2}<br/>Error: Price mismatch between Card value on server, which is'{3}' versus value you are trying to refund, which is '{4}'.", productName, giftCardNo, transactionId, currBalance, price);

                return balResponse;

            }
            else
            {
                var request1 =
                new GiftCardRequest
                {
                    RequestType = RequestType.Refund.ToString(),
                    viiUserName = username,
                    viiPassword = password,
                    viiTranId = transactionId,
                    StoreId = dealerCode,
                    AIIC = AIIC,
                    CATI = CATI,
                    CAIC = CAIC,
                    CardNumber = giftCardNo,
                    Amount = price.ToString(),
                    ExternalReference = externalRefNo
                };

                string responseXml1 = "";

                using (var wc = new System.Net.WebClient())
                {
                    responseXml1 = wc.UploadString(uri.ToString(), request1.ToString());
                }


                return GiftCardResponse.getResponseObject(responseXml1);

            }

        }

        /// <summary>
        /// Looks up the product by barcode and returns its name and sale price as strings. The
        /// return value is empty on success or an error message on failure. Exactly one
        /// AccTypeLists row must match: zero or several matches both fail. A null barcode fails,
        /// while an empty one is queried like any other value.
        /// </summary>
        private String getProductDetails(String accBarcode, out String productName, out String productPrice)
        {
            String err = "";

            productName = "";
            productPrice = "";

            try
            {
                if (accBarcode == null)
                {
                    throw new Exception("Barcode not provided for product you want to activare gift card against. Can't continue");
                }

                // The data context is disposed when the block ends, including when the checks
                // below throw.
                using (var dbContext = Db.DbFactory.Instance.CreateClientDataContext<Db.CpContext>())
                {
                    // ToList loads every match so the count can separate duplicates from a single
                    // row.
                    var accList = dbContext.AccTypeLists.Where(x => x.AccBarcode == accBarcode).ToList();

                    if (accList.Count > 1)
                    {
                        throw new System.InvalidOperationException(string.Format("Duplicate Barcode ({0}) exists for this product. Can't continue.", accBarcode));
                    }
                    else if (accList.Count == 0)
                    {
                        throw new System.InvalidOperationException(string.Format("Selected Barcode ({0}) doesn't exist. Can't continue.", accBarcode));
                    }

                    productName = accList[0].Type.ToString();
                    // The price goes out as text, and Process parses it back with
                    // decimal.TryParse. Both conversions use the current culture.
                    productPrice = accList[0].AccSalePrice.ToString();
                }
            }
            catch (Exception ex)
            {
                err = "Erorr : " + ex.Message;
            }

            return err;
        }
        /// <summary>
        /// Posts an Undo request that carries a new transaction id plus the id of the failed
        /// transaction. It sends no amount or external reference. The parsed reply is returned
        /// unchecked, and Process only audits it.
        /// </summary>
        private GiftCardResponse UndoFailedTransaction(String transactionId,
                                   String shopId,
                                   String giftCardNo, String oldTransactionId)
        {

            var request =
                new GiftCardRequest
                {
                    RequestType = RequestType.Undo.ToString(),
                    viiUserName = username,
                    viiPassword = password,
                    viiTranId = transactionId,
                    oldTransactionId = oldTransactionId,
                    StoreId = shopId,
                    AIIC = AIIC,
                    CATI = CATI,
                    CAIC = CAIC,
                    CardNumber = giftCardNo
                };

            string responseXml = "";

            using (var wc = new System.Net.WebClient())
            {
                responseXml = wc.UploadString(uri.ToString(), request.ToString());
            }

            return GiftCardResponse.getResponseObject(responseXml);

        }


    }

    /// <summary>
    /// A WebClient whose requests use a fixed timeout in milliseconds. Only Purchase uses it.
    /// </summary>
    public class WebClientExtender : System.Net.WebClient
    {
        public int Timeout { get; set; }

        public WebClientExtender(int timeout)
        {
            this.Timeout = timeout;
        }

        /// <summary>
        /// WebClient calls this method for each request it creates. Overriding it is how the
        /// timeout gets onto the underlying WebRequest.
        /// </summary>
        protected override System.Net.WebRequest GetWebRequest(Uri address)
        {
            System.Net.WebRequest w = base.GetWebRequest(address);
            // The same value applies to every request this client makes. For example, the default
            // 30000 from Load aborts a request after 30 seconds.
            w.Timeout = this.Timeout;
            return w;
        }
    }
}
