// Stand-in for the maker's product-registration web service as the program calls it through
// ProductRegisterHelper. The service is not rebuilt: this one answers "not registered" to every
// query and refuses every registration. Only the calls and fields the program uses are present.
using System;
using System.Collections.Generic;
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

        /// <summary>Nobody owns any serial number here: ProductData is null, the query itself succeeds.</summary>
        public static Task<ProductOwnershipResult> GetProductOwnership(string serialNumber)
        {
            return Task.FromResult(new ProductOwnershipResult { ProductData = null, StatusCode = 0 });
        }

        /// <summary>No customer has registered products here; null for an empty customer id.</summary>
        public static Task<List<Products>> GetUserOwnership(string custId)
        {
            return Task.FromResult(string.IsNullOrEmpty(custId) ? null : new List<Products>());
        }

        /// <summary>4 without a customer id, 6 without a serial number, else 9 (service error): nothing is registered.</summary>
        public static Task<int> RegisterProduct(string custId, string serialNumber)
        {
            if (string.IsNullOrEmpty(custId))
            {
                return Task.FromResult(4);
            }
            return Task.FromResult(string.IsNullOrEmpty(serialNumber) ? (int)RegisterProductStateCode.SN_ERROR : 9);
        }
    }
}
