namespace DorriNix.ServiceFiscal {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceFiscal.IService")]
    public interface IService {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/Enviar", ReplyAction="http://tempuri.org/IService/EnviarResponse")]
        EnviarResponse Enviar(string tokenEmpresa, string tokenPassword, DocumentoElectronico documento);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/FoliosRestantes", ReplyAction="http://tempuri.org/IService/FoliosRestantesResponse")]
        FoliosRestantesResponse FoliosRestantes(string tokenEmpresa, string tokenPassword);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/DescargaXML", ReplyAction="http://tempuri.org/IService/DescargaXMLResponse")]
        DescargaXMLResponse DescargaXML(string tokenEmpresa, string tokenPassword, DatosDocumento datosDocumento);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/DescargaPDF", ReplyAction="http://tempuri.org/IService/DescargaPDFResponse")]
        DescargaPDFResponse DescargaPDF(string tokenEmpresa, string tokenPassword, DatosDocumento datosDocumento);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/EnvioCorreo", ReplyAction="http://tempuri.org/IService/EnvioCorreoResponse")]
        EnvioCorreoResponse EnvioCorreo(string tokenEmpresa, string tokenPassword, DatosDocumento datosDocumento, string correo);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/RastreoCorreo", ReplyAction="http://tempuri.org/IService/RastreoCorreoResponse")]
        RastreoCorreoResponse RastreoCorreo(string tokenEmpresa, string tokenPassword, string cufe);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/EstadoDocumento", ReplyAction="http://tempuri.org/IService/EstadoDocumentoResponse")]
        EstadoDocumentoResponse EstadoDocumento(string tokenEmpresa, string tokenPassword, DatosDocumento datosDocumento);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/AnulacionDocumento", ReplyAction="http://tempuri.org/IService/AnulacionDocumentoResponse")]
        AnulacionDocumentoResponse AnulacionDocumento(string tokenEmpresa, string tokenPassword, string motivoAnulacion, DatosDocumento datosDocumento);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService/ConsultarRucDV", ReplyAction="http://tempuri.org/IService/ConsultarRucDVResponse")]
        ConsultarRucDVResponse ConsultarRucDV(consultarRucDVRequest consultarRucDVRequest);
    }
}
