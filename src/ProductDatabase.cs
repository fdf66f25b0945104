/*
 * Loads the product master table from raw JSON or the server master response, sorts it by sort_no
 * and passes the sorted array to PurchasingManager.Setup. GetProductAll and GetProduct return null
 * until a setup call has filled the table.
 */
using System;
using UnityEngine;
using static WebApiManager;

public class ProductDatabase {
   [System.Serializable]
   public class product {
      public M_Product[] info;
   }
   product productTable;

   public void SetupProduct(string json) {
      // JsonUtility cannot parse a bare top-level array, so the array is wrapped as the info field
      // of the product class.
      productTable = JsonUtility.FromJson<product>("{ \"info\": " + json + "}");
      setupProduct();
   }

   public bool SetupProduct(ApiMaster.Response response ) {
      if (response.m_product != null && response.m_product.Length > 0) {
         productTable = new product();
         productTable.info = response.m_product;
         setupProduct();
         return true;
      }
      return false;
   }

   void setupProduct() {
      // 並び替え
      Array.Sort( productTable.info, ( M_Product a, M_Product b ) => { return a.sort_no >= b.sort_no ? 1 : -1; } );

      // Setup receives the array already sorted, so purchasing sees products in sort_no order.
      EngineSingleton<PurchasingManager>.Instance.Setup( productTable.info );
   }

   public int GetProductCount() { return productTable.info.Length; }

   // 商品一覧を取得する
   public M_Product[] GetProductAll() {
      return productTable != null ? productTable.info : null;
   }

   // 指定商品を取得する
   public M_Product GetProduct( int product_id ) {
      return productTable != null ? Array.Find( productTable.info, (c) => c.product_id == product_id ) : null;
   }
}
