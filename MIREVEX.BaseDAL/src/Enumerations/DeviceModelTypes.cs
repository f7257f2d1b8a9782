namespace MIREVEX.BaseDAL.Enumerations
{
    /// <summary>
    /// The device model types.
    /// </summary>
    public enum DeviceModelTypes
    {
		/// <summary>
		/// The unspecified.
		/// </summary>
		Unspecified = -1,
		
		/// <summary>
        /// The unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The_ slm155.
        /// </summary>
        SLM155 = 1,

        /// <summary>
        /// The_ slm208.
        /// </summary>
        SLM208,

        /// <summary>
        /// The_ slm210.
        /// </summary>
        SLM210,

        /// <summary>
        /// The_ slm211.
        /// </summary>
        SLM211,

        /// <summary>
        /// The_ slm214.
        /// </summary>
        SLM214,

        /// <summary>
        /// The_ slm215.
        /// </summary>
        SLM215,

        /// <summary>
        /// The_ slm 227.
        /// </summary>
        SLM227,

        /// <summary>
        /// The_ slm 228.
        /// </summary>
        SLM228,

        /// <summary>
        /// The_ slm 235.
        /// </summary>
        SLM235,
		
		/// <summary>
        /// The_ slm 261.
        /// </summary>
        SLM261,

        /// <summary>
        /// The_ slm 1100.
        /// </summary>
        SLM1100,

        /// <summary>
        /// The_ slm 1200.
        /// </summary>
        SLM1200,

        /// <summary>
        /// The_ slm 1400.
        /// </summary>
        SLM1400,

        /// <summary>
        /// The_ slm 1500.
        /// </summary>
        SLM1500,

        /// <summary>
        /// The_ slm 1700.
        /// </summary>
        SLM1700,

        /// <summary>
        /// The_ slm 1800.
        /// </summary>
        SLM1800,

        /// <summary>
        /// The_ slm 1900.
        /// </summary>
        SLM1900,

        /// <summary>
        /// The_ slm 2100.
        /// </summary>
        SLM2100,

        /// <summary>
        /// The_ slm 2200.
        /// </summary>
        SLM2200,

        /// <summary>
        /// The_ slm 2400.
        /// </summary>
        SLM2400,

        /// <summary>
        /// The_ slm 2500.
        /// </summary>
        SLM2500,

        /// <summary>
        /// The_ slm 2700.
        /// </summary>
        SLM2700,

        /// <summary>
        /// The_ slm 2800.
        /// </summary>
        SLM2800,

        /// <summary>
        /// The_ slm 2900.
        /// </summary>
        SLM2900,

        /// <summary>
        /// The_ slm 208 l.
        /// </summary>
        SLM208L,

        /// <summary>
        /// The_ slm 211 a.
        /// </summary>
        SLM211A,

        /// <summary>
        /// The_ slm 211 fs.
        /// </summary>
        SLM211FS,

        /// <summary>
        /// The aa 175.
        /// </summary>
        AA_175,

        /// <summary>
        /// The aa 188.
        /// </summary>
        AA_188,

        /// <summary>
        /// The ba 201.
        /// </summary>
        BA_201,

        /// <summary>
        /// The ba 202.
        /// </summary>
        BA_202,

        /// <summary>
        /// The ba_ 202_25.
        /// </summary>
        BA_202_25,

        /// <summary>
        /// The ba_ 202_27.
        /// </summary>
        BA_202_27,

        /// <summary>
        /// The c a_10.
        /// </summary>
        CA_10,

        /// <summary>
        /// The c a_12.
        /// </summary>
        CA_12,

        /// <summary>
        /// The c a_12 b.
        /// </summary>
        CA_12B,

        /// <summary>
        /// The c a_15.
        /// </summary>
        CA_15,

        /// <summary>
        /// The c a_22.
        /// </summary>
        CA_22,

        /// <summary>
        /// The c a_32.
        /// </summary>
        CA_32,

        /// <summary>
        /// The m_ 14.
        /// </summary>
        M_14,

        /// <summary>
        /// The m_ 15.
        /// </summary>
        M_15,

        /// <summary>
        /// The m_ 27.
        /// </summary>
        M_27,

        /// <summary>
        /// The m_ 28.
        /// </summary>
        M_28,

        /// <summary>
        /// The m_ 29.
        /// </summary>
        M_29,

        /// <summary>
        /// The m_ 39.
        /// </summary>
        M_39,

        /// <summary>
        /// The m_ 6.
        /// </summary>
        M_6,

        /// <summary>
        /// The m_ 7.
        /// </summary>
        M_7,

        /// <summary>
        /// The m_ 7 b.
        /// </summary>
        M_7B,

        /// <summary>
        /// The m_ 8.
        /// </summary>
        M_8,
		

        /// <summary>
        /// The m_ 8 b.
        /// </summary>
        M_8B,

        /// <summary>
        /// The micro_ 14.
        /// </summary>
        Micro_14,

        /// <summary>
        /// The micro_ 15.
        /// </summary>
        Micro_15,

        /// <summary>
        /// The micro_ 18.
        /// </summary>
        Micro_18,

        /// <summary>
        /// The noise pro.
        /// </summary>
        NoisePro,

        /// <summary>
        /// The noise pro_ dl.
        /// </summary>
        NoisePro_DL,

        /// <summary>
        /// The noise pro_ dlx.
        /// </summary>
        NoisePro_DLX,

        /// <summary>
        /// The noise pro_ dlx_1.
        /// </summary>
        NoisePro_DLX_1,

        /// <summary>
        /// The o b_100.
        /// </summary>
        OB_100,

        /// <summary>
        /// The o b_133.
        /// </summary>
        OB_133,

        /// <summary>
        /// The o b_- 145.
        /// </summary>
        OB_145,

        /// <summary>
        /// The o b_300.
        /// </summary>
        OB_300,

        /// <summary>
        /// The o b_- 45.
        /// </summary>
        OB_45,

        /// <summary>
        /// The o b_- 50.
        /// </summary>
        OB_50,

        /// <summary>
        /// The q_ 100.
        /// </summary>
        Q_100,

        /// <summary>
        /// The q_ 200.
        /// </summary>
        Q_200,

        /// <summary>
        /// The q_220p.
        /// </summary>
        Q_220P,

        /// <summary>
        /// The q_ 300.
        /// </summary>
        Q_300,

        /// <summary>
        /// The q_ 400.
        /// </summary>
        Q_400,
		
		/// <summary>
		/// The q_ 50.
		/// </summary>
        Q_50,

        /// <summary>
        /// The q_ 500.
        /// </summary>
        Q_500,

        /// <summary>
        /// The q c_10.
        /// </summary>
        QC_10,

        /// <summary>
        /// The q c_20.
        /// </summary>
        QC_20,

        /// <summary>
        /// The sound pro_ dl.
        /// </summary>
        SoundPro_DL,

        /// <summary>
        /// The sound pro_ dlx.
        /// </summary>
        SoundPro_DLX,

        /// <summary>
        /// The sound pro_ se.
        /// </summary>
        SoundPro_SE,

        /// <summary>
        /// The TaltaTia_ 10.
        /// </summary>
        AlleNia_10,

        /// <summary>
        /// The TaltaTia_ 15.
        /// </summary>
        AlleNia_15,

        /// <summary>
        /// The TaltaTia_ 30.
        /// </summary>
        AlleNia_30,

        /// <summary>
        /// The TaltaTia_ 32.
        /// </summary>
        AlleNia_32,

        /// <summary>
        /// The TaltaTia_ 34.
        /// </summary>
        AlleNia_34,

        /// <summary>
        /// The TaltaTia_ 36.
        /// </summary>
        AlleNia_36,

        /// <summary>
        /// The TaltaTia_ i.
        /// </summary>
        AlleNia_I,

        /// <summary>
        /// The TaltaTia_ ii.
        /// </summary>
        AlleNia_II,

        /// <summary>
        /// The TaltaTia_ iii.
        /// </summary>
        AlleNia_III,

        /// <summary>
        /// The ac c5000 pro.
        /// </summary>
        AQ5000Pro,

        /// <summary>
        /// The ac c5000_ q.
        /// </summary>
        AQ5000_Q,

        /// <summary>
        /// The q5001_ pro.
        /// </summary>
        AQ5001_Pro,

        /// <summary>
        /// The q5001_ q.
        /// </summary>
        AQ5001_Q,

        /// <summary>
        /// The hav pro.
        /// </summary>
        HAVPro,

        /// <summary>
        /// The v i_100.
        /// </summary>
        VI_100,

        /// <summary>
        /// The v i_90.
        /// </summary>
        VI_90,

        /// <summary>
        /// The v i_400 pro.
        /// </summary>
        VI_400Pro,

        /// <summary>
        /// The allelin combined study.
        /// </summary>
        COMBINED_STUDY,

        /// <summary>
        /// The edge.
        /// </summary>
        Edge,

        /// <summary>
        /// The qvi 410.
        /// </summary>
        VI_410,

        /// <summary>
        /// The edge eg 5.
        /// </summary>
        Edge_eg_5,

        /// <summary>
        /// The TaltaTia_ 44.
        /// </summary>
        AlleNia_44,

        /// <summary>
        /// The TaltaTia_ 46.
        /// </summary>
        AlleNia_46,


        /// <summary>
        /// The i aq6000.
        /// </summary>
        IAQ6000,

        /// <summary>
        /// The TaltaTia_ 48n.
        /// </summary>
        AlleNia_48N,

        /// <summary>
        /// The Sound Examiner
        /// </summary>
        SoundExaminer,

        /// <summary>
        /// The background monitor.
        /// </summary>
        BackgroundMonitor,

        /// <summary>
        /// The evolution 2260.
        /// </summary>
        evolution2260,

        /// <summary>
        /// The evolution 2260b.
        /// </summary>
        evolution2260b,

        /// <summary>
        /// The utsw.
        /// </summary>
        utsw,

        /// <summary>
        /// The evolution 2900.
        /// </summary>
        evolution2900,

        /// <summary>
        /// The EVM-7 environmental monitor (no module opens its sessions).
        /// </summary>
        EVM_7,

        /// <summary>
        /// Heat-stress monitors of old table exports (.Q3F).
        /// </summary>
        TALTATIA_34_1_SD,
        TALTATIA_36_1_SD,
        TALTATIA_36_1_SD_RTD,

        /// <summary>
        /// QP-6601, QP-6602 and QP-6603 instruments of old table exports (.Q3F).
        /// </summary>
        QP_6601,
        QP_6602,
        QP_6603,
    }
}
