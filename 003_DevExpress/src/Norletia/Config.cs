/*
 * Gathers the application's configuration vocabulary as compile-time constants on the form class:
 * string keys, permission and format names, small integer mode codes and several fixed Boolean
 * switches. Next to them are mutable static fields that work as process-wide state, shared by
 * every caller rather than by one form instance. A static helper builds the default connection
 * string and opens a database connection from it. nameSubService is read from a file under the
 * application directory when the type's static fields are initialized. That read runs once, no
 * later than the first access to a static field.
 */
using Microsoft.Win32;
using System;
using System.Data.Common;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Norletia
                            {
  internal partial class ConfigForm : Form                   {
     /// <summary>
     /// As a const, this value is settled at build time. Any branch that tests it is fixed until
     /// the assembly is rebuilt with a different value.
     /// </summary>
     internal const Boolean USE_MY_SQL = false;
     internal const int targetProduct = 1507;
     /// <summary>
     /// Comparisons and lookups see the string values below, not the constant names. Renaming a
     /// constant changes no behaviour. Editing its text means anything saved under the old text
     /// will not be found by the new one.
     /// </summary>
     internal const String CONFIG_ZONE = "configZone";
     internal const String CONFIG_EXIS = "configExis";
     internal const String CONFIG_CIERRE = "configCierre";
     internal const String CONFIG_LANG = "configLang";
     internal const String CONFIG_PRECIO = "configPrecio";
     internal const String CONFIG_UNIDADES = "configUnidades";
     internal const String CONFIG_WORK_DAYS = "configWorkDays";
     /// <summary>
     /// These are int codes rather than key strings. WORK_DAYS_NOMONDAY is 0, which is also the
     /// default of an unassigned int, so a field that was never set already equals it.
     /// </summary>
     internal const int WORK_DAYS_NOMONDAY = 0;
     internal const int WORK_DAYS_ALLWEEK = 1;
     /// <summary>
     /// The text of LIST_DESCUENTOS starts with the whole text of LIST_DESCUENTOS_ESPECIALES. A
     /// StartsWith test against "listDescuentos" therefore matches both keys, and only exact
     /// comparison tells them apart.
     /// </summary>
     internal const String LIST_DESCUENTOS_ESPECIALES = "listDescuentos";
     internal const String LIST_DESCUENTOS = "listDescuentosTrue";
     /// <summary>
     /// The three modes are contiguous codes 0, 1 and 2. MODE_AT_FACTURA_NONE is 0 and so matches
     /// any int left at its default.
     /// </summary>
     internal const int MODE_AT_FACTURA_NONE = 0;
     internal const int MODE_AT_FACTURA_NORMAL = 1;
     internal const int MODE_AT_FACTURA_POV = 2;
     /// <summary>
     /// TALLY_LEN and TALLY_HEADER_LEN differ only in the "Header" suffix. TALLY_LABELS has text
     /// that does not follow its name.
     /// </summary>
     internal const String TALLY_LEN = "tallyLen";
     internal const String TALLY_LABELS = "addLabels";
     internal const String TALLY_HEADER_LEN = "tallyLenHeader";
     internal const String SHOW_CB_NUMBERS = "showCBNumbers";
     internal const String MULTI_USER = "multiUser";
     /// <summary>
     /// USE_ALARM's text is a prefix of USE_ALARM_COMANDA's, and ALARM_COLOR's text is a prefix of
     /// ALARM_COLOR_RESERVA's. Prefix matching cannot tell either pair apart.
     /// </summary>
     internal const String USE_ALARM = "useAlarm";
     internal const String USE_ALARM_COMANDA = "useAlarmComanda";
     internal const String ALARM_COLOR = "colorAlarm";
     internal const String ALARM_COLOR_RESERVA = "colorAlarmReserva";
     internal const String ALARM_MINUTES = "minuteAlarm";
     internal const String SCREENSHOT_MINUTES = "minuteScreenShot";
     internal const String SCREENSHOT_PNG = "screenShotPNG";
     /// <summary>
     /// Several constants here and below hold text unrelated to their names. Searching stored data
     /// or logs needs the quoted string, not the identifier.
     /// </summary>
     internal const String REST_ESCALA_X = "aglayaX";
     internal const String REST_ESCALA_Y = "aglayaY";
     internal const String ADD_PROPINA = "addPropina";
     internal const String ASK_CREDIT_PROPINA = "askCreditPropina";
     internal const String ASK_LEY_PROPINA = "askPOSPropina";
     internal const String ASK_NAME = "askName";
     internal const String ASK_MESA_NAME = "askMesaName";
     internal const String SUMMON_DIONYSUS = "summonDionysus";
     internal const String CONTAB_CORTES = "contabCortes";
     internal const String OPTIONAL_PRINT = "optionalPrint";
     internal const String MANEJA_FICHA = "manejaFicha";
     internal const String MANEJA_FICHA_AUTOMATIC = "manejaFichaAutomatic";
     /// <summary>
     /// The port keys nest by prefix: "tarjetaCom" begins "tarjetaComLocal", "tarjetaComRemoto" and
     /// "tarjetaComCopias". All four stay distinct only under exact matching.
     /// </summary>
     internal const String CONFIG_POLE_PORT = "poleCom";
     internal const String CONFIG_TARJETA_PORT = "tarjetaCom";
     internal const String CONFIG_TARJETA_LOCAL = "tarjetaComLocal";
     internal const String CONFIG_TARJETA_REMOTO = "tarjetaComRemoto";
     internal const String CONFIG_TARJETA_COPIAS = "tarjetaComCopias";
     internal const String CONFIG_BALAN_PORT = "balanCom";
     internal const String CONFIG_VISOR_LINEA_1 = "visorLinea1";
     internal const String CONFIG_VISOR_LINEA_2 = "visorLinea2";
     /// <summary>
     /// These entries are only key names. No host, key or secret value is held in this class.
     /// </summary>
     internal const String VALE_PANAMA_HOST = "valePanHost";
     internal const String VALE_PANAMA_APIKEY = "valePanApiKey";
     internal const String VALE_PANAMA_MERCHANTID = "valePanMerchantID";
     internal const String VALE_PANAMA_USERKEY = "valePanUserKey";
     internal const String VALE_PANAMA_USERSECRET = "valePanUserSecret";
     /// <summary>
     /// Most scale entries share the "balanConfig" prefix followed by distinct suffixes.
     /// CONFIG_BALAN_BYTES_LEN's text is a prefix of CONFIG_BALAN_BYTES_LEN_DECIMALS's text.
     /// </summary>
     internal const String CONFIG_BALAN_DELETE_BLOCK = "balanConfigDeleteBlock";
     internal const String CONFIG_BALAN_PROCESS_DOM = "balanConfigProcessDomin";
     internal const String CONFIG_BALAN_DEACTIVATE = "balanConfigDeactivate";
     internal const String CONFIG_BALAN_BYTES_HEXA = "balanConfigBytesHex";
     internal const String CONFIG_BALAN_LEER_PRECIO = "balanConfigLeerPrecio";
     internal const String CONFIG_AMOUNT_SPECIAL_DESC = "amountSpecDesc";
     internal const String CONFIG_BALAN_ACTIVATION_BYTE = "balanConfigActivationByte";
     internal const String CONFIG_BALAN_FIRST_BYTE = "balanConfigFirstByte";
     internal const String CONFIG_BALAN_LAST_BYTE = "balanConfigLastByte";
     internal const String CONFIG_BALAN_BYTES_LEN = "balanConfigBytesLen";
     internal const String CONFIG_BALAN_BYTES_LEN_DECIMALS = "balanConfigBytesLenDecimals";
     internal const String CONFIG_BALAN_STOP_BITS = "balanConfigStopBytes";
     internal const String CONFIG_BALAN_BITS = "balanConfigBits";
     internal const String CONFIG_BALAN_PARITY = "balanConfigParity";
     internal const String CONFIG_BALAN_BYTES_RATE = "balanConfigBytesRate";
     internal const String CONFIG_LABEL_FACT = "factLabelFact";
     internal const String CONFIG_LABEL_CARDNAME = "taliaCardName";
     internal const String CONFIG_LABEL_CARDALIAS = "taliaCardDescrip";
     internal const String CONFIG_MESAS_NAME = "nameMesas";
     internal const String CONFIG_PROPINA_FACTURA = "configPropinaFactura";
     internal const String CONFIG_PROPINA_INTEGRADA = "configPropinaIntegra";
     internal const String CONFIG_MESA_OWNER = "doMesaOwner";
     internal const String CONFIG_NOTIF_PRECUENTA = "doNotifPrecuenta";
     /// <summary>
     /// From here to the format names, each key is a separate constant. Adding a key means adding a
     /// constant with unique text, since any two constants with equal text resolve to the same
     /// setting.
     /// </summary>
     internal const String ENABLE_VEN_VALUES = "enableVenValues";
     internal const String HIDE_CIERRE = "hideCierre";
     internal const String USE_ALTER_ACCESS = "useAlterAccess";
     internal const String USE_ALTER_ACCESS_FINGER = "useAlterAccessFinger";
     internal const String USE_NO_COMENSALES = "useComensales";
     internal const String LOTES_FIFO = "lotesFIFO";
     internal const String IS_URANIA_SERVER = "isUraniaServer";
     internal const String BALAN_ALWAYS_ONE = "alwaysOne";
     internal const String BALAN_NO_ROUNDING = "roundOne";
     internal const String BALAN_CALC_DEC = "balanDecs";
     internal const String MONEDA_ALWAYS_DB = "monAlwaysDB";
     internal const String MONEDA_EXPRESSION_DB = "monExpressionDB";
     internal const String RESERVA_ALERT_TIME = "reservaAlert";
     internal const String RESERVA_MAX_TIME = "reserveMaxTime";
     internal const String RESERVA_MIN_TIME = "reserveMinTime";
     internal const String CONFIG_MESAS_MAX = "maxMesas";
     internal const String CONFIG_PEDIDOS_MAX = "maxPedidos";
     internal const String CONFIG_CARNET_DESCUENTO = "desCarnet";
     internal const String CONFIG_CARNET_BONUS_ABONA = "abonoCarnet";
     internal const String CONFIG_CARNET_BONUS_PORCADA = "cadaCarnet";
     internal const String CONFIG_CARNET_RECARGA_MINIMA = "miniCarnet";
     internal const String USE_CWEB = "useCWEB";
     internal const String USE_CARNET = "useCarnet";
     internal const String USE_CARNET_NEW = "useCarnetNew";
     internal const String USE_CODE_CARNET_ITEM_NEW = "codeCarnetItem";
     internal const String USE_CODE_CARNET_ITEM_NEW_CANT_DIAS = "codeCItemCDias";
     internal const String USE_CARNET_CREDITO = "useCarnetCredito";
     internal const String USE_CARNET_PRODUCTS = "useCarnetProducts";
     internal const String USE_POLE = "usePole";
     internal const String USE_BANESCO = "useBanesco";
     internal const String USE_BANESCO_PRINTER = "useBanescoPrinter";
     internal const String USE_TOUCH = "useTouch";
     internal const String USE_LOGGER = "useLogger";
     internal const String EOS_MEMORY = "useLogger";
     internal const String REST_CAJA = "restCaja";
     internal const String ACCESS_CARD_INIT = "valAccessUserInit";
     internal const String ACCESS_CARD_LEN = "valAccessUserLen";
     internal const String ACCESS_CARDPASS_INIT = "valAccessPassInit";
     internal const String ACCESS_CARDPASS_LEN = "valAccessPassLen";
     internal const String ACCESS_CARD_FIRSTCHAR = "valAccessFirstChar";
     internal const String DIR_LANSATO_ADM = "dirLansatoADM";
     internal const String FIVED_PRICES = "fivedPrices";
     internal const String FORCE_12_DECIMALES = "force12Decimals";
     internal const String USE_DOMINICAN_DGI_FILE = "useDominicanDGIFile";
     internal const String DISABLE_DOMINICANA_MODE = "disableDominicanaMode";
     /// <summary>
     /// This entry's text is a bracketed literal rather than a camel-case key. Changing it changes
     /// the token itself wherever the text is written or compared.
     /// </summary>
     internal const String DESC_ESCP_FOR_USERS_SEPARATOR = "[DSK]";
     internal const String DESC_ESCP_FOR_USERS_HEADER = "descUsersHeader";
     internal const String USE_PAIS = "usePais";
     internal const String CONFIG_COUNTRY = "configCountry";
     /// <summary>
     /// The Colombia prefix keys form a chain: "elecColFix" begins all four of "elecColFixDol",
     /// "elecColFixCol", "elecColFixSoporte" and "elecColFixColSoporte". "elecColFixCol" also
     /// begins "elecColFixColSoporte". "elecColAuth" begins "elecColAuthSop".
     /// </summary>
     internal const String ELEC_COLOMBIA_TOKEN = "elecColToken";
     internal const String ELEC_COLOMBIA_AUTH = "elecColAuth";
     internal const String ELEC_COLOMBIA_PREFIX = "elecColFix";
     internal const String ELEC_COLOMBIA_PREFIX_ND = "elecColFixDol";
     internal const String ELEC_COLOMBIA_PREFIX_NC = "elecColFixCol";
     internal const String ELEC_COLOMBIA_PREFIX_SOPORTE = "elecColFixSoporte";
     internal const String ELEC_COLOMBIA_PREFIX_NC_SOPORTE = "elecColFixColSoporte";
     internal const String ELEC_COLOMBIA_EMAIL = "elecColEMail";
     internal const String ELEC_COLOMBIA_ID = "elecColID";
     internal const String ELEC_COLOMBIA_AUTH_SOPORTE = "elecColAuthSop";
     /// <summary>
     /// The emisor keys share the "emisor" prefix and differ only in their last word.
     /// </summary>
     internal const String ELEC_EMISOR_ALIAS = "emisorAlias";
     internal const String ELEC_EMISOR_RUC = "emisorRUC";
     internal const String ELEC_EMISOR_DV = "emisorDV";
     internal const String ELEC_EMISOR_TIPO = "emisorTipo";
     /// <summary>
     /// ELEC_TFHKA_TOKEN's text is a prefix of ELEC_TFHKA_TOKEN_PASSWORD's text.
     /// </summary>
     internal const String ELEC_TFHKA_TOKEN = "elecTFHKAToken";
     internal const String ELEC_TFHKA_TOKEN_PASSWORD = "elecTFHKATokenPassword";
     internal const String ELEC_SUCURSAL = "elecSucursal";
     internal const String ELEC_SUCURSAL_PUNTO = "elecSucursalPunto";
     /// <summary>
     /// All eleven DigiFac keys start with "elecDigiFac", so a prefix test on that string selects
     /// the whole group.
     /// </summary>
     internal const String ELEC_DIGIFAC_QR = "elecDigiFacQR";
     internal const String ELEC_DIGIFAC_PIN = "elecDigiFacPIN";
     internal const String ELEC_DIGIFAC_TAXID = "elecDigiFacTaxID";
     internal const String ELEC_DIGIFAC_DV = "elecDigiFacDigVer";
     internal const String ELEC_DIGIFAC_FACNAME = "elecDigiFacName";
     internal const String ELEC_DIGIFAC_TAXIDTYPE = "elecDigiFacTaxIDType";
     internal const String ELEC_DIGIFAC_PHONELIST = "elecDigiFacPhoneList";
     internal const String ELEC_DIGIFAC_EMAILLIST = "elecDigiFacEmailList";
     internal const String ELEC_DIGIFAC_ADDRESS = "elecDigiFacAddress";
     internal const String ELEC_DIGIFAC_COORDEM = "elecDigiFacCoordEm";
     internal const String ELEC_DIGIFAC_CODUBI = "elecDigiFacCodUbi";
     internal const String LIST_USERS_NICEA = "listUsersNicea";
     internal const String CONFIG_BIXOLON_DO_ZEROS = "configDoZeroes";
     internal const String CONFIG_HIDE_PRODUCT = "configHideProduct";
     internal const String FFACIL_OFFLINE = "fFacilOffline";
     internal const String ELIMINATE_TEMO = "eliminateTemo";
     internal const String CONFIG_SPLIT_CODE = "configSplitCode";
     internal const String EXTRA_TALLY_HEADER = "extraTallyHeader";
     /// <summary>
     /// CONFIG_DEACTIVATE_DECIMALES's text "configDeactDec" begins "configDeactDec12".
     /// CONFIG_DEACTIVATE_PRICE's text begins CONFIG_DEACTIVATE_PRICE_4's text.
     /// </summary>
     internal const String CONFIG_DEACTIVATE_DECIMALES = "configDeactDec";
     internal const String TASA_CHANGE = "tasaChange";
     internal const String EVBEVIO_ESTACION = "evbevioEstacion";
     internal const String CONFIG_DEACTIVATE_DECIMALES_12 = "configDeactDec12";
     internal const String CONFIG_DEACTIVATE_PRICE = "configDeactPrice";
     internal const String CONFIG_DEACTIVATE_PRICE_4 = "configDeactPrice4";
     internal const String USE_WINDOWS = "useWindows";
     internal const String LIMIT_FACT_ELECTRONICA = "limitFactElectronica";
     internal const String CONFIG_ROUND_SHORT = "configRoundUp";
     internal const String CIERRE_LEAVE_PENDING = "cierreLeavePending";
     /// <summary>
     /// Three nested keys: "specCorrel" begins "specCorrelDom", which in turn begins
     /// "specCorrelDomNC".
     /// </summary>
     internal const String SPEC_CORREL = "specCorrel";
     internal const String ALT_CORREL = "specCorrelDom";
     internal const String ALT_CORREL_NC = "specCorrelDomNC";
     internal const String USE_INTERNAL_ESTA = "useInternalEsta";
     internal const String CONFIG_SAFACT_01 = "configSAFACT01";
     internal const String USE_BARCODE = "barCode";
     internal const String USE_ALT_DEPO = "useAltDepo";
     internal const String SPLIT_ABONOS = "splitAbonos";
     internal const String CONFIG_EX_DECIMALES = "exDecimales";
     /// <summary>
     /// USE_NOTA_ENTREGA's text "useNotaEntrega" begins both "useNotaEntregaAutomatic" and
     /// "useNotaEntregaFiscal".
     /// </summary>
     internal const String USE_NOTA_ENTREGA = "useNotaEntrega";
     internal const String USE_NOTA_ENTREGA_AUTOMATIC = "useNotaEntregaAutomatic";
     internal const String USE_PRODUCT_UPDATER = "useProductUpdater";
     internal const String USE_EXISTENCES_UPDATER = "useExistencesUpdater";
     internal const String USE_NOTA_ENTREGA_FISCAL = "useNotaEntregaFiscal";
     internal const String USE_PRECUENTA_FISCAL = "usePreCuentaFiscal";
     internal const String USE_EXTRA_COPY_DOMIC = "useExtraCopyDomic";
     internal const String USE_ACCESS = "useAccess";
     /// <summary>
     /// The alternate-code keys differ by a trailing "2". USE_SECONDWINDOW and
     /// USE_SECONDWINDOW_VIDEO do not share text even though their names share a prefix.
     /// </summary>
     internal const String USE_BALAN_ALT_CODE = "useAlte";
     internal const String USE_BALAN_ALT_CODE_2 = "useAlte2";
     internal const String USE_SECONDWINDOW = "useSecondWindow";
     internal const String USE_SECONDWINDOW_VIDEO = "useVideo";
     internal const String USE_URANIA = "useUrania";
     /// <summary>
     /// Nine format keys each have a partner formed by appending "Printer", for example
     /// "saintFmtFactura" and "saintFmtFacturaPrinter". SAINT_FMT_PREVIEW has no such partner.
     /// Because each base key is a prefix of its partner, the pair must be compared exactly.
     /// </summary>
     internal const String SAINT_FMT_PREVIEW = "saintFmtPreview";
     /// <summary>
     /// Unlike the saintFmt keys, these two hold short unprefixed words.
     /// </summary>
     internal const String SAINT_FMT_COPIAS = "Copias";
     internal const String SAINT_FMT_ARCHIVO = "Archivo";
     internal const String SAINT_FMT_PRESUPUESTO = "saintFmtPresupuesto";
     internal const String SAINT_FMT_PEDIDO = "saintFmtPedido";
     internal const String SAINT_FMT_FACTURA = "saintFmtFactura";
     internal const String SAINT_FMT_FACTURA_BOLETA = "saintFmtFactBoleta";
     internal const String SAINT_FMT_COMANDA = "saintFmtComanda";
     internal const String SAINT_FMT_CORTE_CTA = "saintFmtCorteCta";
     internal const String SAINT_FMT_CIERRE = "saintFmtCierre";
     internal const String SAINT_FMT_NOTA_ENTREGA = "saintFmtNotaEntrega";
     internal const String SAINT_FMT_ABONO = "saintFmtAbono";
     internal const String SAINT_FMT_NOTA_ENTREGA_PRINTER = "saintFmtNotaEntregaPrinter";
     internal const String SAINT_FMT_ABONO_PRINTER = "saintFmtAbonoPrinter";
     internal const String SAINT_FMT_PRESUPUESTO_PRINTER = "saintFmtPresupuestoPrinter";
     internal const String SAINT_FMT_PEDIDO_PRINTER = "saintFmtPedidoPrinter";
     internal const String SAINT_FMT_FACTURA_PRINTER = "saintFmtFacturaPrinter";
     internal const String SAINT_FMT_FACTURA_BOLETA_PRINTER = "saintFmtFactBoletaPrinter";
     internal const String SAINT_FMT_COMANDA_PRINTER = "saintFmtComandaPrinter";
     internal const String SAINT_FMT_CORTE_CTA_PRINTER = "saintFmtCorteCtaPrinter";
     internal const String SAINT_FMT_CIERRE_PRINTER = "saintFmtCierrePrinter";
     internal const String SHOW_FULL_PRICE = "showFullPrice";
     /// <summary>
     /// Z_HOURS is the only key in this section that starts with an uppercase letter.
     /// Case-sensitive comparisons must keep that capital.
     /// </summary>
     internal const String Z_HOURS = "ZHours";
     /// <summary>
     /// "No Fiscal" contains a space and ends with "Fiscal". An EndsWith or Contains test for
     /// CIERRE_FISCAL's text therefore also matches CIERRE_NOFISCAL, and only equality separates
     /// them.
     /// </summary>
     internal const String CIERRE_FISCAL = "Fiscal";
     internal const String CIERRE_NOFISCAL = "No Fiscal";
     /// <summary>
     /// The three-level code runs 0, 1, 2 in order. EXISTEN_DISABLED is 0 and so matches an int
     /// that has never been assigned.
     /// </summary>
     internal const int EXISTEN_DISABLED = 0;
     internal const int EXISTEN_ENABLED = 1;
     internal const int EXISTEN_REQUIRED = 2;
     /// <summary>
     /// Every PERM_CONFIG_ text begins with "Config". Permission entries after them use "Mesa",
     /// "Perm" or "Do" beginnings instead.
     /// </summary>
     internal const String PERM_CONFIG_APP = "ConfigApp";
     internal const String PERM_CONFIG_IMPRESORA = "ConfigImpresora";
     internal const String PERM_CONFIG_DATOS = "ConfigDatos";
     internal const String PERM_CONFIG_USUARIOS = "ConfigUsuarios";
     internal const String PERM_CONFIG_PAISES = "ConfigPaises";
     internal const String PERM_CONFIG_DESCUENTOS = "ConfigDescuentos";
     internal const String PERM_CONFIG_EMAIL = "ConfigEmail";
     internal const String PERM_CONFIG_HARDWARE = "ConfigHardware";
     internal const String PERM_CONFIG_RESTAURANT = "ConfigRestaurant";
     internal const String PERM_CONFIG_CONTORNOS = "ConfigContornos";
     internal const String PERM_CONFIG_PROMOS = "ConfigPromos";
     internal const String PERM_CONFIG_COMANDAS = "ConfigComandas";
     internal const String PERM_CONFIG_CARTELERA = "ConfigCartelera";
     internal const String PERM_CONFIG_CIERRE = "ConfigCierre";
     internal const String PERM_CONFIG_CLIENTES = "ConfigClientes";
     internal const String PERM_CONFIG_COMBOS = "ConfigCombos";
     internal const String PERM_CONFIG_CONECTAR = "ConfigConectar";
     internal const String PERM_CONFIG_ELECTRONIC = "ConfigElectronic";
     internal const String PERM_CONFIG_EMPLEADOS = "ConfigEmpleados";
     internal const String PERM_CONFIG_ESPECIALES = "ConfigEspeciales";
     internal const String PERM_CONFIG_FORMATOS = "ConfigFormatos";
     internal const String PERM_CONFIG_HAPPYHOUR = "ConfigHappyHour";
     internal const String PERM_CONFIG_PLATOS = "ConfigPlatos";
     /// <summary>
     /// The table permissions all start with "Mesa" followed by a distinct word, so none is a
     /// prefix of another.
     /// </summary>
     internal const String PERM_MESARESERVAR = "MesaReserve";
     internal const String PERM_MESAOWN = "MesaOwner";
     internal const String PERM_MESAFUS = "MesaFuse";
     internal const String PERM_MESANEW = "MesaNew";
     internal const String PERM_MESADEL = "MesaDelete";
     internal const String PERM_MESANUL = "MesaNull";
     internal const String PERM_MESAOPN = "MesaOpen";
     internal const String PERM_MESAFAC = "MesaFact";
     internal const String PERM_MESACREDITO = "MesaCredito";
     internal const String PERM_FASTBILL = "FastBill";
     internal const String PERM_OPENGAVETA = "OpenGaveta";
     /// <summary>
     /// PERM_ITEMDES's text "PermDesc" begins PERM_FACTDES's text "PermDescGl". Likewise,
     /// "PermEditPrice" begins "PermEditPriceTax".
     /// </summary>
     internal const String PERM_ITEMDES = "PermDesc";
     internal const String PERM_FACTDES = "PermDescGl";
     internal const String PERM_FACTDEV = "PermDev";
     internal const String PERM_ITEMPRC = "PermEditPrice";
     internal const String PERM_ITEMBUTTON = "PermEditButton";
     internal const String PERM_ITEMPRC_TAX = "PermEditPriceTax";
     internal const String PERM_ITEMCHG = "PermChangePrice";
     internal const String PERM_ACCESSPRICE = "PermAccessPrice";
     internal const String PERM_PRECIERRE = "PermPreCierre";
     internal const String PERM_CIERRE = "PermCierre";
     internal const String PERM_CUENTAS_COBRAR = "PermCuentasCobras";
     internal const String PERM_NEW_CLIENTS = "PermNewClients";
     internal const String PERM_EXEN_CLIENTS = "PermExenClients";
     internal const String PERM_EDIT_ITEM_CANT = "PermEditItemsCant";
     internal const String PERM_NOTAS_ENTREGA = "PermNotasEntrega";
     internal const String PERM_CHANGESELLER = "PermChangeSeller";
     internal const String FORCE_LOGIN = "PermCanConfig";
     /// <summary>
     /// PERM_ITEMDEL_COM's text "PermRemItem" is a prefix of PERM_ITEMDEL's text "PermRemItemExe".
     /// </summary>
     internal const String PERM_ITEMDEL_COM = "PermRemItem";
     internal const String PERM_ITEMDEL = "PermRemItemExe";
     internal const String PERM_DOCORTESIA = "DoCortesia";
     internal const String PERM_DOEGRESO = "DoEgreso";
     internal const String PERM_DORECARGASALDO = "DoRecargaSaldo";
     internal const String PERM_DOSAVEFACT = "DoSaveFact";
     internal const String PERM_CONFIRM_MESA = "DoConfirmMesa";
     /// <summary>
     /// The feature toggles that follow are plain key texts with no shared prefix scheme. Each must
     /// be looked up by its exact string.
     /// </summary>
     internal const String USE_FREE_PRICE = "useFreePrice";
     internal const String USE_FREE_CANT = "useFreeCant";
     internal const String EOS_CODES = "EosCode";
     internal const String EOS_COLORS = "EosColor";
     internal const String USE_BBS = "useBBs";
     internal const String DISABLE_CXC = "disableCXC";
     internal const String SEND_PEGASUS = "sendPegasus";
     internal const String EXTRACT_TRIBUTARY = "extractSENIAT";
     internal const String USE_PRINT_AS = "usePrintAs";
     internal const String CONFIG_NO_CACHE = "configNoCache";
     internal const String USE_NEW_C_STYLE = "useNewCStyle";
     internal const String CALCULATE_INSTRUMENTS = "calculateInst";
     internal const String CONFIG_SELECT_CLIENTE = "configSelectClient";
     internal const String CONFIG_AUTOMATIC_PUNTO = "configAutomaticPunto";
     internal const String CONFIG_IGNORE_PENDIENTES = "configIgnorePendientes";
     internal const String CHARGE_REPORTES = "preChargeReporte";
     internal const String NEW_SAINT = "newSaint";
     internal const String ENABLE_URANIA_TRAZA = "enableUraniaTraza";
     internal const String USE_COMMA_THOUSAND = "useCommaThousand";
     internal const String IGNORE_FACTOR_CONV = "ignoreFactorConv";
     internal const String CONFIG_EXPORT_MENUS = "configExportMenus";
     internal const String CONFIG_PERMIT_EXPIRED = "configPermitExpired";
     internal const String CREDIT_REPRINT = "creditReprint";
     internal const String CREDIT_NO_FISCAL = "creditNoFiscal";
     internal const String CONFIG_PRICE_ROUNDING = "getPriceRounding";
     internal const String ALWAYS_ROUND = "alwaysRoundTotals";
     /// <summary>
     /// These two keys share the "pred" beginning and differ only after it.
     /// </summary>
     internal const String CONFIG_BOLETA_PREDETERMINADA = "predBoleta";
     internal const String CONFIG_CANTIDADES_PREDETERMINADA = "predCantidad";
     internal const String USE_SPECIAL_TAX = "useSpecialTax";
     internal const String UNITE_LINES_ITEMS = "uniteLinesItem";
     internal const String LAST_FACT_FILE = "lastFact";
     /// <summary>
     /// The two create-procedure keys share the suffix "CreateProc" and differ only in their
     /// leading word.
     /// </summary>
     internal const String TALIA_CREATETABLE = "TaliaCreateProc";
     internal const String NORLETIA_CREATETABLE = "NorletiaCreateProc";
     /// <summary>
     /// The four Boolean switches are consts fixed at false. Code branching on them cannot be
     /// changed at run time, only by rebuilding.
     /// </summary>
     internal const Boolean needsPrinterAssistant = false;
     internal const Boolean waitSQLForever = false;
     internal const Boolean fakeHka = false;
     internal const Boolean virtualADM = false;
     internal const String TALIA_VERSION = "3.0 Build 150w";
     /// <summary>
     /// This instance method returns exactly what the static helper returns. It adds nothing, and
     /// the caller owns the connection it receives.
     /// </summary>
     internal System.Data.Common.DbConnection returnSQLTest()                    {
      return startLicensedSQL();
     }

     /// <summary>
     /// The verbatim literal keeps the backslash, so the path is the application directory followed
     /// by "\ID". The value is read once during static initialization. If that read throws, the
     /// runtime reports a TypeInitializationException and the type stays unusable for the rest of
     /// the application domain.
     /// </summary>
     internal static String nameSubService = FenviNia.AppHelper.ReadTextOrEmpty( FenviNia.AppHelper.AppDirectory + @"\ID" );

     /// <summary>
     /// These statics are shared by every caller in the process and are not synchronized here. A
     /// value assigned in one place is what every other reader sees next.
     /// </summary>
     internal static Boolean hardLoadProducts = false;
     /// <summary>
     /// This field holds a value and starts at 0M. The const LIMIT_FACT_ELECTRONICA holds only key
     /// text spelled like this field's name, and the two are unrelated storage.
     /// </summary>
     internal static decimal limitFactElectronica = 0M;
                                            
     /// <summary>
     /// vipPointActivated starts false and vipPoints starts at zero. Each stays that way until some
     /// caller assigns it.
     /// </summary>
     internal static Boolean vipPointActivated = false;
     internal static decimal vipPoints = 0.0M;
     
     //Cosas utiles a sacar de la base de datos
     internal static System.Data.Common.DbConnection startLicensedSQL()
                   {
      // Each call builds the default connection string and then opens a connection with it.
      // Nothing is cached, and no using block or Dispose appears here, so the returned
      // DbConnection is the caller's to close.
      String sqlConnect = Iris.InvoicePrintService.BuildDefaultConnectionString();

      return FenviNia.AppHelper.OpenConnection(sqlConnect);

     }
     //precalculados
     
     internal static String prxFact = "";
     /// <summary>
     /// The invoice and credit-note prefix strings start empty rather than null. Concatenation or
     /// Length checks work on them before anything assigns real values.
     /// </summary>
     internal static String prxPVFact = "";
     
     internal static String prxNotaCred = "";
     internal static String prxPVNotaCred = "";

     /// <summary>
     /// Both rates start at 1M. Multiplying an amount by the rate leaves it unchanged (250.00 × 1 =
     /// 250.00), and dividing by it cannot divide by zero. The two are independent fields:
     /// assigning one does not update the other.
     /// </summary>
     internal static Decimal tasaCambioMain = 1M;
     internal static Decimal tasaChange_Backup = 1M;

     /// <summary>
     /// cierreToken starts empty and holds whatever a caller last assigned, process-wide.
     /// </summary>
     internal static String cierreToken = "";
     /// <summary>
     /// Unlike the key constants, this is a mutable static. It can be reassigned at run time, and
     /// every reader then sees the new text.
     /// </summary>
     internal static String PROPINA_DEFAULT = "PropinaDefault";

     /// <summary>
     /// Creating a ConfigForm does nothing beyond Form's own construction. The constants and
     /// statics above need no instance and are read through the type name.
     /// </summary>
     public ConfigForm()
                   {
                   }
                  }

  }
