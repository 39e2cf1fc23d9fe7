/*
 * Entity Framework Core model of the NEWPMS database on PostgreSQL through Npgsql. The context
 * exposes five tables, and each entity class maps its columns by property name. The two menu
 * tables share one column set through the abstract base SYS_menu. The rest of the program queries
 * these sets with LINQ, opening a fresh context for each lookup.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using Microsoft.EntityFrameworkCore;

namespace dblib
{
    // 資料庫 NEWPMS，連線字串 NEWPMSEntities 取自 web.config
    public class NEWPMSEntities : DbContext
    {
        public DbSet<SYS_menudat> SYS_menudat { get; set; }
        public DbSet<SYS_menudathq> SYS_menudathq { get; set; }
        public DbSet<SYS_userdat> SYS_userdat { get; set; }
        public DbSet<LineNotify> LineNotify { get; set; }
        public DbSet<POS_NM_STORE> POS_NM_STORE { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // EF Core calls this when a context instance configures itself. If web.config has no
            // connection string named NEWPMSEntities, the indexer yields null and reading
            // ConnectionString throws.
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["NEWPMSEntities"].ConnectionString);
        }
    }

    // 主功能選單 (門市 SYS_menudat、總部 SYS_menudathq 同欄位)
    public abstract class SYS_menu
    {
        /// <summary>
        /// MsgId is the primary key, so nothing here makes MENU_ID unique.
        /// </summary>
        [Key]
        public string MsgId { get; set; }
        public string MENU_ID { get; set; }
        public string MENU_URL { get; set; }
        public string MENU_TEXT { get; set; }
        /// <summary>
        /// These columns are nullable here, while the mainlib copy cSYS_menudat declares them as
        /// plain int.
        /// </summary>
        public int? MENU_LEVEL { get; set; }
        public int? MENU_VOID { get; set; }
        public string MENU_KEY { get; set; }
        public string URL_KEY { get; set; }
    }

    /// <summary>
    /// The abstract base has no DbSet of its own, so each derived class is its own entity with its
    /// own table, not a shared hierarchy.
    /// </summary>
    public class SYS_menudat : SYS_menu { }

    public class SYS_menudathq : SYS_menu { }

    // 使用者
    public class SYS_userdat
    {
        /// <summary>
        /// The key is MsgId, not USER_ID. Lookups by USER_ID in Login and mainfunc therefore use
        /// FirstOrDefault and take the first row if an id repeats.
        /// </summary>
        [Key]
        public string MsgId { get; set; }
        public string USER_ID { get; set; }
        public string USER_PASSWD { get; set; }
        public string USER_NAME { get; set; }
        public string USER_DEPT { get; set; }
        public string USER_MEMO { get; set; }
        /// <summary>
        /// A nullable short maps to a nullable smallint column.
        /// </summary>
        public short? USER_PREM { get; set; }
        public string CREATE_ID { get; set; }
        public DateTime? CREATE_DT { get; set; }
        public string NO_STORE { get; set; }
        public string CANCEL { get; set; }
        public string TEL1 { get; set; }
        public string TEL2 { get; set; }
        public string EMAIL { get; set; }
        public string IMG { get; set; }
        public string Client_ID { get; set; }
    }

    // LINE Notify 權杖 (CREATE_ID = 使用者)
    public class LineNotify
    {
        /// <summary>
        /// The token string itself is the key, so a user identified by CREATE_ID can own several
        /// tokens.
        /// </summary>
        [Key]
        public string access_token { get; set; }
        public string authorize_code { get; set; }
        public string Client_ID { get; set; }
        public string CREATE_ID { get; set; }
        public DateTime? CREATE_DT { get; set; }
    }

    // 門市 (ID_OFFICE = 門市所在城市)
    public class POS_NM_STORE
    {
        [Key]
        public string MsgId { get; set; }
        public string NO_STORE { get; set; }
        public string NM_STORE { get; set; }
        public string KEY_TEXT { get; set; }
        public string ID_OFFICE { get; set; }
    }
}
