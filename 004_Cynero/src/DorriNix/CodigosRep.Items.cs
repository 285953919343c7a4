namespace DorriNix {
    using System.Collections.Generic;

    // The parts of the DGI document (FeDocument, CodigosRep.cs) that CodigosRep.cs names and no
    // file held: items, totals and payments that RepresentacionGraficaBuilder fills to print the
    // graphic representation, the reference to the original document, and the blocks it leaves empty.

    public class rFEGItem {
        public string cix { get; set; }
        public string itemName { get; set; }
        public decimal itemCantidad { get; set; }
        public rFEGItemGPrecios myPrecios { get; set; }
        public rFEGItemGITBMSItem myTaxes { get; set; }
    }

    public class rFEGItemGPrecios {
        public decimal itemPrecio { get; set; }
        public decimal itemPrecioDescuentoTotal { get; set; }
        public decimal itemTotal { get; set; }
        public string strPercent { get; set; }
    }

    public class rFEGItemGITBMSItem {
        public decimal itemITBMs { get; set; }
    }

    public class DocumentTotals {
        public int countItems { get; set; }
        public decimal myTotal { get; set; }
        public decimal myITBMS { get; set; }
        public decimal myDescuento { get; set; }
        public decimal myVuelto { get; set; }
        public decimal extraTotal { get; set; }
        public decimal dTotExento { get; set; }
        public decimal dTotGravado { get; set; }
        public List<rFEGTotGFormaPago> myPagos { get; set; }
    }

    public class rFEGTotGFormaPago {
        public decimal dVlrCuota { get; set; }
        public string descrPago { get; set; }
    }

    public class rFEGDGenGDFRef {
        public OriginalRef myOrigFact2 { get; set; }
    }

    public class OriginalRef {
        public gDFRefGDFRefNumGDFRefFE myOrigFact3 { get; set; }
    }

    public class gDFRefGDFRefNumGDFRefFE {
        public string myCUFE { get; set; }
    }

    public class CommercialOrderIr {
    }

    public class CommercialOrderGl {
    }

    public class rFEGInfoLog {
    }

    public class rFEGLcEntr {
    }

    public class Signature {
    }

    public class rFEGNoFirm {
    }
}
