/*
 * Assigns a fixed integer id to each license option and groups the ids into numeric bands. Paired
 * Min and Max members mark the bounds of each band, such as MinVolumeLic..MaxVolumeLic and
 * MinSystemLic..MaxSystemLic, and these bounds are ordinary members that can be compared against
 * any id. Below the bands sit Invalid at -1, Evaluation at 0 and single ids from 10 to 99. Every
 * member has an explicit value, so inserting, removing or reordering members never shifts an
 * existing id. Several members share a value with a bound or with another member, so turning a
 * number back into a name may return either alias.
 */
namespace Galtarix.SAL.Client.Constants
{
    /// <summary>
    /// No underlying type is given, so this is an int enum, which allows the negative Invalid and
    /// holds every value up to 17999.
    /// </summary>
    public enum SALicenseIds
    {
      //
      // This file contains a definition of each string resource value used for License options
      //  The valid value range is from 10000-10999.
      //
      StringResourceBase = 10000,

      /// <summary>
      /// Invalid is the only negative member. The default value of this enum type is 0, which is
      /// Evaluation, so an unassigned field of this type reads as Evaluation rather than Invalid.
      /// </summary>
      Invalid            = -1,            // Custom
      Evaluation         = 0,             // Custom

      /// <summary>
      /// The ids from 10 to 99 lie below MinVolumeLic (100) and outside every Min/Max pair in this
      /// enum, so no range test against those bounds matches them.
      /// </summary>
      ScanImport                   = 10,
      Workstation                  = 11,
      CustomModule                 = 12,
      WVSBatchServer               = 13,
      RicochetServer               = 14,
      Enterprise                   = 15,
      ACIServer                    = 16,
      StandAlone                   = 17,
      Temp                         = 18,
      PDFImageText                 = 19,
      RicochetServerStation        = 20,
      ScanImportLimited            = 21,
      QC                           = 22,
      QCCompute                    = 23,
      ScanApp                      = 24,
      CollectionServer             = 25,
      CollectionConnections        = 26,
      VRS4PlusDesktop              = 27,
      VRS4PlusWorkgroupDepartmental = 28,
      VRS4PlusProduction           = 29,
      Enhanced_Bar_Code            = 30,
      ACIServerRemoteSite          = 31,
      RemoteStation                = 32,
      ScanQC                       = 33,
      ScanCompute                  = 34,
      Validation                   = 35,
      Interactive                  = 36,
      Concurrent                   = 37,

      DOKuStarValidationStation    = 50,
      KPSGDocumentSplitterStation  = 51,
      KPSGDocumentMergeStation     = 52,
      KPSGCharRepairStation        = 53,
      KPSGInContextValidationStation = 54,
      KPSGBatchExportStation       = 55,
      KPSGMohoClassifyStation      = 56,
      KPSGMohoClassifyReviewStation = 57,
      KPSGReportingModuleStation   = 58,
      KPSGAutoImportStation        = 59,
      KPSGDocSeparatorStation      = 60,
      INDICIUSDocReviewStation     = 61,
      INDICIUSCorrectionStation    = 62,
      INDICIUSCompletionStation    = 63,
      INDICIUSVerificationStation  = 64,
      INDICIUSAddressValidationStation = 65,
      INDICIUSBankDetailValidationStation = 66,
      INDICIUSStatsReporterStation = 67,
      AdboeFPStation               = 68,
      AdboeFIUStation              = 69,
      AR4ERPStation                = 70,
      KCIC1FaxServStation          = 71,
      KCIC2FaxServStation          = 72,
      KCIC3FaxServStation          = 73,
      KCIC4FaxServStation          = 74,
      KCIC5FaxServStation          = 75,
      KCIC6FaxServStation          = 76,
      /// <summary>
      /// 77 is not assigned; the sequence jumps from 76 to 78.
      /// </summary>
      KCIC8FaxServStation          = 78,
      KFSDevice                    = 79,
      KFSWebClient                 = 80,
      MarkViewConcurrentUser       = 81,
      AdvisorConcurrentUser        = 82,
      KFSDeviceCanon               = 83,
      KMKCSChannelLink             = 84,
      /// <summary>
      /// This member sits among the 10 to 99 ids like its neighbours. The enum only fixes its id at
      /// 85 and holds no day count itself.
      /// </summary>
      RemoteSiteExpirationDays     = 85,
      KCIC_EDocsEmailIntegration   = 86,
      KCIC_EDocsFaxServerIntegration = 87,
      KCIC_EDocsFoIPIntegration    = 88,
      KCIC_EDocsFileInterface      = 89,
      KCIC_EDocsWebServiceInterface = 90,
      KCIC_EDocsVRS                = 91,
      KFSMobileDevice              = 92,
      KFSMobileDevice_Concurrent   = 93,
      KFSMobileAppPublishing       = 94,
      GaltarixWebCaptureNetSdk        = 95,
      GaltarixWebCaptureNetServer     = 96,
      GaltarixWebCaptureJavaSdk       = 97,
      GaltarixWebCaptureJavaServer    = 98,
      TotalAgilityConcurrentFullUser = 99,

      /// <summary>
      /// ScanImportVolume is defined as MinVolumeLic + 0, so the bound and the first volume id are
      /// both 100. Enum.GetName or ToString on 100 may return either name.
      /// </summary>
      MinVolumeLic       = 100,           // Base Volume type licenses
      ScanImportVolume             = MinVolumeLic + 0, // 100
      RicochetVolume               = MinVolumeLic + 1, // 101
      WVSVolume                    = MinVolumeLic + 2, // 102
      ACISVolume                   = MinVolumeLic + 3, // 103
      PDFImageTextVolume           = MinVolumeLic + 4, // 104
      EDocVolume                   = MinVolumeLic + 5, // 105

      /// <summary>
      /// The offsets from MinVolumeLic continue without gaps from 6 to 13, giving 106 to 113.
      /// </summary>
      TotalAgilityVolume           = MinVolumeLic + 6, // 106
      TotalAgilityReserveVolume    = MinVolumeLic + 7, // 107
      TotalAgility_TransformationPageCount = MinVolumeLic + 8, // 108
      TotalAgility_TransformationPageCountReserve = MinVolumeLic + 9, // 109
      GaltarixMobileIDCapture_DeviceAndServer_Extraction = MinVolumeLic + 10, // 110
      GaltarixMobileIDCapture_IDVerification = MinVolumeLic + 11, // 111
      GaltarixMobileIDCapture_FacialRecognition = MinVolumeLic + 12, // 112
      TotalAgility_PredefinedDocumentPageCount = MinVolumeLic + 13, // 113

      /// <summary>
      /// From here on the volume ids are literals rather than offsets of MinVolumeLic, so changing
      /// MinVolumeLic would not move them. The values 114 to 149 stay unassigned.
      /// </summary>
      HorizonVolume                = 150,
      DOKuStarClassifyVolume       = 151,
      DOKuStar1FieldVolume         = 152,
      DOKuStar3FieldVolume         = 153,
      DOKuStar6FieldVolume         = 154,
      DOKuStar10FieldVolume        = 155,
      DOKuStarUnlimitedIndexFieldsVolume = 156,
      DOKuStarTablesVolume         = 157,
      DOKuStarFuzzyDBVolume        = 158,
      DOKuStarHandprintVolume      = 159,
      DOKuStarAddressVolume        = 160,
      DOKuStarInvoiceDataVolume    = 161,
      DOKuStarInvoiceLineItemsVolume = 162,
      KPSGStandardReportingVolume  = 163,
      KPSGAdvancedReportingVolume  = 164,
      KPSGWebReportingVolume       = 165,
      Adobe2DBarcodeVolume         = 166,
      INDICIUSFixFormProcessVolume = 167,
      INDICIUSFreeFormClassVolume  = 168,
      INDICIUSAdvancedClassVolume  = 169,
      INDICIUSStandardDocSepVolume = 170,
      INDICIUSAdvancedDocSepVolume = 171,
      INDICIUSFreeFormProcessVolume = 172,
      INDICIUSAddVotingStdVolume   = 173,
      INDICIUSAddVotingProVolume   = 174,
      INDICIUSFullPageOCRVolume    = 175,
      INDICIUSPostalAddrValidVolume = 176,
      INDICIUSBankDetailValidVolume = 177,
      INDICIUSCheckReadingVolume   = 178,
      INDICIUSCursiveRecogVolume   = 179,
      INDICIUSScriptedExportVolume = 180,
      AXPPageCount                 = 181,
      AR4ERPLight                  = 182,
      AR4ERPQueue                  = 183,
      AR4ERPFull                   = 184,
      KTMFreeFormExtraction        = 185,
      KTMProfessional              = 186,
      IRISArabicOCR                = 187,
      IRISChineseOCR               = 188,
      MediaDriveOCR                = 189,
      GloryOCR                     = 190,
      AdditionalOCR                = 191,
      BISVolume                    = 192,
      ETransactionsVolume          = 193,
      InvoiceExtractionSolutionVolume = 194,
      KTMDocumentReviewVolume      = 195,
      KTMVerificationVolume        = 196,


      /// <summary>
      /// The literals run on consecutively from 197 to 224, with no value repeated.
      /// </summary>
      A2iAFieldReader    = 197,
      PDFCompressionVolume = 198,

      A2iACheckReader     = 199,
      A2iADocumentReader = 200,

      KTMArabicOCR       = 201,
      KTMInvoiceAddOn    = 202,
      KTMPOTableMatching = 203,
      KTMFreeformExtractionExcInvoice = 204,
      ERPConnectorSAPCompatible = 205,
      ERPConnectorInvoiceCenterSAPCompatible = 206,
      KTMMedicalClaims             = 207,
      KTTPageCount                 = 208,
      KTM5FieldsExtractionVolume   = 209,
      KTMUnlimitedFieldsExtractionVolume = 210,
      KIC_AdvEmailFaxMsgCnt        = 211,
      KMCaptureScanImport          = 212,
      KTMMortgageAddOnVolume       = 213,
      Galtarix_Mobile_ID_Capture      = 214,
      GaltarixClarity                 = 215,
      GaltarixMobilCreditandDebitCardFramework        = 216,
      GaltarixInvoicesAutomationVolume = 217,
      GaltarixReadSoftInvoicesCount = 218,
      GaltarixTransformationCheckProcessingWorldwide = 219,
      GaltarixTransformationCheckProcessingUSHighAccuracy = 220,
      GaltarixTransformationCheckUsability = 221,
      GaltarixTransformationCursiveHandprint = 222,
      GaltarixMobileIDCapture_CheckRecognition = 223,
      SignDocSigningPackages       = 224,

      // 
      // Concurrent DES License Ids.
      DESConcurrentUser  = 401,
      DESInput     = 402,
      DESDestination     = 403,

      /// <summary>
      /// 499 is one below MinSystemLic (500), so the volume and system bands meet without
      /// overlapping.
      /// </summary>
      MaxVolumeLic       = 499,
      //
      // 500-599 reserved for "old" version system licenses.
      //
      MinSystemLic           = 500,
      /// <summary>
      /// This evaluates to 570, above every named member of this block (500 to 569). A test of
      /// MinOldVerSysLic &lt;= id &lt;= MaxOldVerSysLic therefore matches none of them, while
      /// MinSystemLic..MaxOldVerSysLic covers all of them.
      /// </summary>
      MinOldVerSysLic        = MinSystemLic + 70, // 570
      /// <summary>
      /// Offset 0 makes this equal to MinSystemLic, so 500 has two names.
      /// </summary>
      SQLServerDeployment    = MinSystemLic + 0, //500
      ACIRemoteSite          = MinSystemLic + 1, //501
      Rel_Documentum         = MinSystemLic + 2, //502
      Rel_FileNetImageServices     = MinSystemLic + 3, //503
      Rel_FileNetContentServices   = MinSystemLic + 4, //504
      Rel_Hummingbird        = MinSystemLic + 5, //505
      Rel_ContentManager     = MinSystemLic + 6, //506
      Rel_SharePoint         = MinSystemLic + 7, //507
      Rel_OpenTextLiveLink   = MinSystemLic + 8, //508
      AscentRecruit          = MinSystemLic + 9, //509
      Rel_ContentManagerISeries = MinSystemLic + 10,    //510
      Rel_FileNetContentManager = MinSystemLic + 11,    //511
      DatalogicsAdobe        = MinSystemLic + 12,      //512
      KPSGReportsViewer      = MinSystemLic + 13,      //513
      INDICIUSEvaluation     = MinSystemLic + 14,   //514
      SoftwareBasedLicensing = MinSystemLic + 15,    //515
      AdobeLiveCycle         = MinSystemLic + 16,    //516
      StandardEdition        = MinSystemLic + 17,    //517
      StandardEditionUpgrade = MinSystemLic + 18,    //518
      /// <summary>
      /// Offset 19 is skipped, so 519 has no name and the block resumes at 520.
      /// </summary>
      AXPGeneralBase         = MinSystemLic + 20,    //520
      AXPInvoiceBase         = MinSystemLic + 21,    //521
      AXPUnlimitedFields     = MinSystemLic + 22,    //522
      AXPGeneralExtraction   = MinSystemLic + 23,    //523
      AXPInvoiceExtraction   = MinSystemLic + 24,    //524
      AXPTableExtraction     = MinSystemLic + 25,    //525
      AXPValidationModule    = MinSystemLic + 26,    //526
      AXPAdditionalOCR       = MinSystemLic + 27,    //527
      AXPCJKOCR              = MinSystemLic + 28,    //528
      AscentFax              = MinSystemLic + 29,    //529
      AscentConfirmation     = MinSystemLic + 30,    //530
      BackupLicense          = MinSystemLic + 31,    //531
      KTMFormsBase       = MinSystemLic +32 ,        // 532
      Monitor            = MinSystemLic +33 ,        // 533
      KTMCorrection      = MinSystemLic +34,           // 534
      KTMWebServer       = MinSystemLic +35 ,        // 535
      RecoStarOCR       =  MinSystemLic +36 ,        //536
      KTM_BPA_Base         = MinSystemLic + 37,        //537
      FullBackup             = MinSystemLic + 38,      // 538
      KFSSystem              = MinSystemLic + 39,        // 539
      KFSEnterprise          = MinSystemLic + 40,        // 540
      KTTSystemLicense       = MinSystemLic + 41,        // 541
      MarkViewServer         = MinSystemLic + 42,        // 542
      MarkViewAP             = MinSystemLic + 43,        // 543
      MarkViewExpenseManagement = MinSystemLic + 44,     // 544
      MarkViewDocumentLibrary   = MinSystemLic + 45,     // 545
      MarkViewHierarchyTool     = MinSystemLic + 46,     // 546
      MarkViewProcurement       = MinSystemLic + 47,     // 547
      MarkViewAccountsReceivable = MinSystemLic + 48,    // 548
      MarkViewGeneralLedger = MinSystemLic + 49,         // 549
      MarkViewAsstManagement = MinSystemLic + 50,        // 550
      MarkViewProjectReBilling = MinSystemLic + 51,      // 551
      MarkViewSelfServiceInvoice = MinSystemLic + 52,    // 552
      MarkViewAPAdvisor = MinSystemLic + 53,             // 553
      KETModule = MinSystemLic + 54,                     // 554
      KMKTMConsole = MinSystemLic + 55,                  // 555
      KMKCSConsole = MinSystemLic + 56,                  // 556
      KMVRSEliteConsole = MinSystemLic + 57,             // 557
      GaltarixReporting = MinSystemLic + 58,                // 558
      GaltarixExportConnectorForPegaRulesProcessCommander   = MinSystemLic + 59, //559
      /// <summary>
      /// Offset 60 is skipped, so 560 is unassigned between 559 and 561.
      /// </summary>
      KTMForForms       = MinSystemLic + 61,             // 561
      KTMMortgageAddOn  = MinSystemLic + 62,             // 562
      KMFrontOfficeServerConsole = MinSystemLic + 63,    // 563
      GaltarixMedicalClaimsAddOn = MinSystemLic + 64,       // 564
      GaltarixMobileServices = MinSystemLic + 65,           //565
      GaltarixWebCaptureEnterpriseJava = MinSystemLic + 66, // 566
      GaltarixWebCaptureEnterpriseNet = MinSystemLic + 67, // 567
      GaltarixMobileCaptureForDriverLicenses = MinSystemLic + 68, // 568
      TotalAgilityLimitedUser = MinSystemLic + 69,         // 569

      /// <summary>
      /// 599 ends the old system band; 600 to 999 are unassigned before BaseVersionSysLic.
      /// </summary>
      MaxOldVerSysLic        = MinSystemLic + 99,        // 599
      //
      // 1000+ System Licenses
      // There are two ranges here - pre-10.0 based on the SoftwareVersionIDs, and
      // 10.0+, based just on major version so that System License IDs don't have to be
      // updated on every version change.
      BaseVersionSysLic      = 1000,
      /// <summary>
      /// C# has no octal literals, so a leading zero leaves 070 as decimal seventy and this is 1000
      /// + 70 = 1070. Likewise 010 adds 10 and 020 adds 20 below, giving 1080 and 1090.
      /// </summary>
      MinVersionSystemLic    = BaseVersionSysLic + 070,
      /// <summary>
      /// Capture7 equals MinVersionSystemLic, so 1070 has two names.
      /// </summary>
      Capture7               = MinVersionSystemLic + 000,  // 1070
      Capture8               = MinVersionSystemLic + 010,  // 1080,
      Capture9               = MinVersionSystemLic + 020,  // 1090,
      /// <summary>
      /// 099 is ninety-nine, so the legacy band ends at 1099. Its named ids step by 10 from 1070.
      /// </summary>
      MaxLegacyVersionSystemLic   = BaseVersionSysLic + 099,   // 1099

      /// <summary>
      /// The post-10 band starts at 1300, which leaves 1100 to 1299 without any member.
      /// </summary>
      BaseVersionSysLicPost10 = 1300,
      MinVersionSystemLicPost10   = BaseVersionSysLicPost10,
      /// <summary>
      /// 1300 + 199 = 1499, the same value as MaxVersionSystemLic below, so two upper bounds name
      /// 1499.
      /// </summary>
      MaxVersionSystemLicPost10   = BaseVersionSysLicPost10 + 199,

      /// <summary>
      /// Capture10, BaseVersionSysLicPost10 and MinVersionSystemLicPost10 all equal 1300.
      /// </summary>
      Capture10              = BaseVersionSysLicPost10 + 000,  // 1300,
      Capture11              = BaseVersionSysLicPost10 + 010,  // 1310,
      Capture12              = BaseVersionSysLicPost10 + 020,  // 1320,

      /// <summary>
      /// Defined as Capture11, so it equals 1310. To change it, point it at another member; the
      /// Capture ids themselves stay fixed.
      /// </summary>
      CurrVersionSystemLic   = Capture11,
      MaxVersionSystemLic    = BaseVersionSysLic + 499,    // 1499
      /// <summary>
      /// 2000 caps the system band, which therefore spans 500 to 2000 and includes the old-version
      /// and versioned sub-bands above.
      /// </summary>
      MaxSystemLic           = 2000, // reserved.

      //
      // 3000 - Feature Addons
      //
      MinFeatureLicAddOn            = 3000,
      /// <summary>
      /// Offset 0 makes this equal to MinFeatureLicAddOn (3000). Offsets 2, 12 to 19 and 27 to 29
      /// below are not used.
      /// </summary>
      KPSGVRSServerStation          = MinFeatureLicAddOn + 0, 
      TotalAgilityConcurrentFullUserReserve = MinFeatureLicAddOn + 1,  //3001
      GaltarixInvoicesAutomation       = MinFeatureLicAddOn + 3,  // 3003
      GaltarixReadSoftInvoicesEIMNGR   = MinFeatureLicAddOn + 4, // 3004
      GaltarixReadSoftInvoicesEISCAN   = MinFeatureLicAddOn + 5, // 3005
      GaltarixReadSoftInvoicesEIITRP   = MinFeatureLicAddOn + 6, // 3006
      GaltarixReadSoftInvoicesEIVERI   = MinFeatureLicAddOn + 7, // 3007
      GaltarixReadSoftInvoicesEITRAN   = MinFeatureLicAddOn + 8, // 3008
      GaltarixReadSoftInvoicesEIOPTI   = MinFeatureLicAddOn + 9, // 3009
      GaltarixReadSoftInvoicesEILineItem   = MinFeatureLicAddOn + 10, // 3010
      GaltarixReadSoftInvoicesEHPDF    = MinFeatureLicAddOn + 11, // 3011
      /// <summary>
      /// Offsets 20 to 26 give the consecutive ids 3020 to 3026.
      /// </summary>
      KEXP_Desktop                  = MinFeatureLicAddOn + 20, //3020
      KEXP_Workgroup                = MinFeatureLicAddOn + 21, //3021
      KEXP_Workstation              = MinFeatureLicAddOn + 22, //3022
      KEXP_Production_LV            = MinFeatureLicAddOn + 23, //3023
      KEXP_Production_MV            = MinFeatureLicAddOn + 24, //3024
      KEXP_Production_HV            = MinFeatureLicAddOn + 25, //3025
      KEXP_Production_SHV           = MinFeatureLicAddOn + 26, //3026
      InsightApplicationSource      = MinFeatureLicAddOn + 30, //3030
      InsightConcurrentUser         = MinFeatureLicAddOn + 31, //3031
      RPAProductionConcurrentRobot = MinFeatureLicAddOn + 32, //3032
      RPAProductionConcurrentRobotReserve = MinFeatureLicAddOn + 33, //3033
      RPANonProductionConcurrentRobot = MinFeatureLicAddOn + 34, //3034
      RPAUser = MinFeatureLicAddOn + 35, //3035
      RPADesignStudioSeats = MinFeatureLicAddOn + 36, //3036
      RPARemoteDeveloper = MinFeatureLicAddOn + 37, //3037

      //
      // 4000 - NamedUser add-ons
      //
      MinNamedUserLicLicAddOn = 4000,
      /// <summary>
      /// Offset 0 makes this equal to MinNamedUserLicLicAddOn, so 4000 has two names.
      /// </summary>
      PowerPDFStation = MinNamedUserLicLicAddOn + 0, // 4000
      PowerPDFReaderStation = MinNamedUserLicLicAddOn + 1, //4001
      /// <summary>
      /// Offsets 2 to 5 on this and the next three members give 4002 to 4005.
      /// </summary>
      PowerPDFStationReserve = MinNamedUserLicLicAddOn + 2,                                                         
      PowerPDFReaderStationReserve = MinNamedUserLicLicAddOn + 3,
      PowerPDFNamedUserForMac = MinNamedUserLicLicAddOn + 4,
      PowerPDFNamedUserForMacReserve = MinNamedUserLicLicAddOn + 5,
      MaxNamedUserLicLicAddOn = 4499,
      /// <summary>
      /// 7001 lies above MaxNamedUserLicLicAddOn (4499) and below MaxFeatureLicAddOn (7999). It is
      /// inside the feature band, outside the named-user band, and numerically unrelated to the DES
      /// ids 401 to 403.
      /// </summary>
      DES = 7001,

      MaxFeatureLicAddOn         = 7999,

      //
      // 8000 - Volume license add-ons
      //
      MinVolumeLicAddOn              = 8000,
      MaxVolumeLicAddOn              = 12999,

      /// <summary>
      /// 13000 follows MaxVolumeLicAddOn (12999) directly, so the two add-on bands do not overlap.
      /// </summary>
      MinSystemLicAddOn              = 13000,
      /// <summary>
      /// Offset 0 makes this equal to MinSystemLicAddOn, so 13000 has two names.
      /// </summary>
      KPSGAutoImportPro              = MinSystemLicAddOn + 0,   // 13000
      GaltarixRealTimeTransformation    = MinSystemLicAddOn + 1,    // 13001
      TotalAgilityOnPremiseMultiTenancy = MinSystemLicAddOn + 2, // 13002
      GaltarixMobileIdCaptureSaaS = MinSystemLicAddOn + 3, // 13003
      Virtualization_Support = MinSystemLicAddOn + 4,   // 13004
      BillPayGermany                 = MinSystemLicAddOn + 5,   // 13005
      GaltarixAnalyticsForMobileSDK     = MinSystemLicAddOn + 6, // 13006
      GaltarixAnalyticsForRemoteDepositCapture = MinSystemLicAddOn + 7, // 13007
      GaltarixAnalyticsForMobileBillPay = MinSystemLicAddOn + 8, // 13008
      GaltarixAnalyticsForMobileID = MinSystemLicAddOn + 9, // 13009
      GaltarixMobileCreditDebitCardFramework = MinSystemLicAddOn + 10, // 13010
      GaltarixAnalyticsForMobile = MinSystemLicAddOn + 11,  // 13011
      GaltarixAnalyticsForCreditAndDebitCard = MinSystemLicAddOn + 12,  // 13012
      GaltarixAPAgilityInvoiceProcessing = MinSystemLicAddOn + 13,  // 13013
      GaltarixAPAgilityAccountsPayableProcessing = MinSystemLicAddOn + 14,  // 13014
      GaltarixAdvancedOCRCompatibility = MinSystemLicAddOn + 15,  // 13015
      GaltarixReadSoftInvoices = MinSystemLicAddOn + 16,  // 13016
      TranformationRecoStarAddOn = MinSystemLicAddOn + 17,  //13017
      TotalAgilityRecoStarAddOn = MinSystemLicAddOn + 18,  //13018
      TransformationFineReaderAddOn = MinSystemLicAddOn + 19, //13019
      InsightBase = MinSystemLicAddOn + 20, //13020
      InsightDataEditorAndDataSourceRefresh = MinSystemLicAddOn + 21, //13021
      InsightViewEditor = MinSystemLicAddOn + 22, //13022
      RPAUnlimitedNonProductionConcurrentRobots = MinSystemLicAddOn + 23, //13023
      RPAUnlimitedDesignStudioSeats = MinSystemLicAddOn + 24, //13024
      RPAUnlimitedUsers  = MinSystemLicAddOn + 25, //13025
      /// <summary>
      /// Offsets 26 to 28 are skipped, so 13026 to 13028 are unassigned and the block resumes at
      /// 13029.
      /// </summary>
      RPAHighAvailability = MinSystemLicAddOn + 29, //13029
      RPAAnalytics = MinSystemLicAddOn + 30, //13030
      RPADesktopAutomation = MinSystemLicAddOn + 31, //13031
      GaltarixCommunicationsManager = MinSystemLicAddOn + 32, //13032
      SignDocBase = MinSystemLicAddOn + 33, //13033
      SignDocUnlimitedSigningPackages = MinSystemLicAddOn + 34, //13034
      SignDocUnlimitedUsers = MinSystemLicAddOn + 35, //13035
      /// <summary>
      /// 17999 is the highest value in the enum, well above the last named add-on at 13035.
      /// </summary>
      MaxSystemLicAddOn              = 17999,

      /// <summary>
      /// This equals MaxFeatureLicAddOn (7999), so the two names are aliases and converting 7999 to
      /// a name may return either one.
      /// </summary>
      MaxEquivalentLic = 7999,

    };

}
