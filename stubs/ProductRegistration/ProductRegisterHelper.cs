// Stand-in for the maker's product-registration web service as the program calls it through
// ProductRegisterHelper. No such service is reachable here, so this one keeps its registrations in
// memory for the life of the process: a serial number belongs to the customer id that registered
// it first. Only the calls and fields the program uses are present.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// One registered (or, for the program's own lists, unregistered) product.
    /// </summary>
    public class Products
    {
        public string model { get; set; }
        public string serial_no { get; set; }
        public string register_date { get; set; }
        public string type { get; set; }
        public string ProductLevel2Name { get; set; }
        public string ProductImgFilePath { get; set; }
    }

    /// <summary>
    /// Reply to an ownership query: ProductData is null when nobody registered the serial number;
    /// StatusCode 0 means the query itself succeeded.
    /// </summary>
    public class ProductOwnershipResult
    {
        public Products ProductData { get; set; }
        public int StatusCode { get; set; }
    }

    public static class ProductRegisterHelper
    {
        /// <summary>
        /// Registration results; the numbers are the status codes DisplayManager.RegisterProductResult logs.
        /// </summary>
        public enum RegisterProductStateCode
        {
            PRODUCT_ALREADY_REGIST = 3,
            SN_ERROR = 6,
        }

        private static readonly object registryLock = new object();
        private static readonly Dictionary<string, (string CustId, Products Product)> registrations = new Dictionary<string, (string, Products)>();

        public static Task<ProductOwnershipResult> GetProductOwnership(string serialNumber)
        {
            lock (registryLock)
            {
                registrations.TryGetValue(serialNumber ?? "", out var entry);
                return Task.FromResult(new ProductOwnershipResult { ProductData = entry.Product, StatusCode = 0 });
            }
        }

        /// <summary>
        /// The products registered by custId; null for an empty customer id.
        /// </summary>
        public static Task<List<Products>> GetUserOwnership(string custId)
        {
            if (string.IsNullOrEmpty(custId))
            {
                return Task.FromResult<List<Products>>(null);
            }
            lock (registryLock)
            {
                return Task.FromResult(registrations.Values.Where(entry => entry.CustId == custId).Select(entry => entry.Product).ToList());
            }
        }

        /// <summary>
        /// 1 registered now, 2 registered by another customer, 3 already registered by this one,
        /// 4 no customer id, 6 no serial number.
        /// </summary>
        public static Task<int> RegisterProduct(string custId, string serialNumber)
        {
            if (string.IsNullOrEmpty(custId))
            {
                return Task.FromResult(4);
            }
            if (string.IsNullOrEmpty(serialNumber))
            {
                return Task.FromResult((int)RegisterProductStateCode.SN_ERROR);
            }
            lock (registryLock)
            {
                if (registrations.TryGetValue(serialNumber, out var entry))
                {
                    return Task.FromResult(entry.CustId == custId ? (int)RegisterProductStateCode.PRODUCT_ALREADY_REGIST : 2);
                }
                registrations[serialNumber] = (custId, new Products
                {
                    serial_no = serialNumber,
                    register_date = DateTime.Now.ToString("yyyy-MM-dd"),
                    type = "LCD Monitors",
                });
                return Task.FromResult(1);
            }
        }
    }
}
