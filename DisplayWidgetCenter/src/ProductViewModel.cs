/*
 * Holds one product for the UI and submits its serial number for registration, returning a state
 * code. RegisterOneProduct validates the serial and refuses serials that the shared
 * DisplayManager.ProductsList already shows as registered. It then calls
 * ProductRegisterHelper.RegisterProduct with the customer id from RegistryHelper, flags matching
 * list entries and forwards the code to ProductRegisterCallback. The label and image properties
 * are derived from Product on each read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DisplayWidgetCenter
{
    public class ProductViewModel
    {
        /// <summary>
        /// Shared by every instance, so only one registration runs at a time across all products,
        /// and the list check and update stay consistent.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public bool IsRegister { get; set; }
        public Products Product { get; private set; }
        private ICommand _registerCommand;
        public IProductRegister ProductRegisterCallback { get; set; }

        public string ProductDescription
        {
            get
            {
                return (Product?.model + "-" + Product?.serial_no);
            }
        }

        public ProductViewModel(Products product)
        {
            Product = product;
        }

        public async Task<int> RegisterOneProduct()
        {
            // Released in finally, so the early returns below also free the semaphore for the next
            // caller.
            await _semaphore.WaitAsync();
            try
            {
                if (string.IsNullOrEmpty(Product.serial_no))
                {
                    return (int)ProductRegisterHelper.RegisterProductStateCode.SN_ERROR;
                }

                // Walks the whole list; several entries may carry the same serial, and any one of
                // them already flagged registered ends the request.
                foreach (var product in DisplayManager.ProductsList)
                {
                    if (product.Product.serial_no == Product.serial_no)
                    {
                        if (product.IsRegister == true)
                        {
                            Serilog.Log.Information("[DisplayWidgetCenter::RegisterOneProduct] SN is registered, return directly !");
                            return (int) ProductRegisterHelper.RegisterProductStateCode.PRODUCT_ALREADY_REGIST;
                        }
                    }
                }

                Serilog.Log.Information("[DisplayWidgetCenter::RegisterOneProduct] register SN: " + Product.serial_no);
                int result = await ProductRegisterHelper.RegisterProduct(RegistryHelper.CustId, Product.serial_no);
                // Codes 1, 2 and 3 are taken as success; any other code leaves the flags unchanged
                // but is still returned and passed to the callback.
                if (result == 1 || result == 2 || result == 3)
                {
                    foreach (var product in DisplayManager.ProductsList)
                    {
                        if (product.Product.serial_no == Product.serial_no)
                        {
                            Serilog.Log.Information("[DisplayWidgetCenter::RegisterOneProduct] Assign SN is Registered !");
                            product.IsRegister = true;
                        }
                    }
                }

                if (ProductRegisterCallback != null)
                {
                    ProductRegisterCallback.RegisterProductResult(result);
                }

                return result;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public bool CanRegisterProduct
        {
            get
            {
                // Recomputed from IsRegister on each read, so it turns false once
                // RegisterOneProduct flags this entry.
                return IsRegister == false;
            }
        }

        public BitmapImage ProductImageSource
        {
            get
            {
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // A null or non-absolute path throws here, and the catch substitutes a fixed
                    // web image; each read creates a fresh BitmapImage.
                    image.UriSource = new Uri(Product?.ProductImgFilePath, UriKind.Absolute);
                    image.EndInit();
                    return image;
                }
                catch (Exception)
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(@"https://images.example/gain/default-product/w185", UriKind.Absolute);
                    image.EndInit();
                    return image;
                }
            }
        }
    }
}
