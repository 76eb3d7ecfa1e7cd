/*
 * Wraps one product for display and online registration: it builds a label and an image from the
 * product, registers its serial number through ProductRegisterHelper, then marks every matching
 * entry in DisplayManager.ProductsList as registered and reports the result to an optional
 * callback.
 */
using Serilog;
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
        /// Static, so registrations from all instances run one at a time; the duplicate check and
        /// the marking of ProductsList cannot interleave, and a second request for the same serial
        /// returns 3 without a server call.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        ICommand _registerCommand;
        public bool IsRegister { get; set; }
        public Products Product { get; private set; }
        public IProductRegister ProductRegisterCallback { get; set; }

        public string ProductDescription
        {
            // A null Product or field concatenates as empty, so the text is at least "-"; e.g.
            // model X and serial 123 give X-123.
            get { return Product?.model + "-" + Product?.serial_no; }
        }

        public ProductViewModel(Products product)
        {
            Product = product;
        }

        /// <summary>
        /// 联网注册产品
        /// </summary>
        /// <returns></returns>
        public async Task<int> RegisterOneProduct()
        {
            await _semaphore.WaitAsync();
            try
            {
                //1、检查输入的SN号是否为空
                if (string.IsNullOrEmpty(Product.serial_no))
                    return 6; //没有输入SN号码

                //2、检查重复注册
                foreach (var item in DisplayManager.ProductsList)
                {
                    // Only an entry already flagged registered stops the request; an unregistered
                    // entry with the same serial lets it through.
                    if (item.Product.serial_no == Product.serial_no && item.IsRegister == true)
                    {
                        Log.Information("[DisplayWidgetCenter::RegisterOneProduct] SN is registered, return directly !");
                        return 3; //重复注册
                    }
                }

                //提交申请
                Log.Information("[DisplayWidgetCenter::RegisterOneProduct] register SN: " + Product.serial_no);
                var result = await ProductRegisterHelper.RegisterProduct(RegistryHelper.CustId, Product.serial_no);
                // Server codes 1, 2 and 3 all count as registered, so every list entry sharing
                // this serial, not just this one, gets the flag.
                if (result == 1 || result == 2 || result == 3)
                {
                    foreach (var item in DisplayManager.ProductsList)
                    {
                        if (item.Product.serial_no == Product.serial_no)
                        {
                            Log.Information("[DisplayWidgetCenter::RegisterOneProduct] Assign SN is Registered !");
                            item.IsRegister = true;
                        }
                    }
                }

                // The callback only hears results that came from the server; the early returns 6
                // and 3 above skip it.
                if (ProductRegisterCallback != null)
                { ProductRegisterCallback.RegisterProductResult(result); }

                return result;
            }
            finally
            { _semaphore.Release(); }
        }

        public bool CanRegisterProduct
        {
            get { return (IsRegister == false); }
        }

        public BitmapImage ProductImageSource
        {
            get
            {
                try
                {
                    var bi3 = new BitmapImage();
                    bi3.BeginInit();
                    // A null or relative path makes the Uri constructor throw, which falls through
                    // to the default image; a new image is built on every read.
                    bi3.UriSource = new Uri(Product?.ProductImgFilePath, UriKind.Absolute);
                    bi3.EndInit();
                    return bi3;
                }
                catch (Exception)
                {
                    var bi3 = new BitmapImage();
                    bi3.BeginInit();
                    bi3.UriSource = new Uri("https://images.example/product/default-product.png", UriKind.Absolute);
                    bi3.EndInit();
                    return bi3;
                }

            }
        }

    }
}
